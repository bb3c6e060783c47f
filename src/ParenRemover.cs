/*
 * Removes parentheses from a validated token list by distributing AND over parenthesised OR groups
 * and dropping parentheses that no longer matter. On each pass, Process(list) folds AND-chains
 * with JoinAllAnds, picks a group with FindNextSet, and rewrites it with CleanExtraParens or
 * Distribute. ExpandList then unfolds the folded elements. The list is changed in place, and group
 * indices are found afresh on every pass.
 */
using System;
using System.Collections;
using System.IO;

namespace Sage.Data.Pervasive
{
	public class ParenRemover
	{
		private enum DIRECTION
		{
			BACK,
			FORWARD
		}
		
		private System.IO.StreamWriter _writer = null;

		public void BeginDebug(string debugfile)
		{
			_writer = new System.IO.StreamWriter(File.Create(debugfile));
		}

		public void EndDebug() 
		{
			_writer.Close();
			_writer = null;
		}

		public System.Collections.ArrayList Process(string filters)
		{
			ArrayList list = Tokenizer.Tokenize(filters);
			Validator v = new Validator();
			if (v.Validate(list)) 
			{
				list = Process(list);
				return list; 
			}
			else 
			{
				throw new Exception("Invalid filters - unable to validate.");
			}
		}
		
		/// <summary>
		/// Each pass joins AND-chains, then removes the innermost group by dropping doubled
		/// parentheses, dropping its parentheses beside an OR or distributing the AND beside it,
		/// until no group is left.
		/// </summary>
		public System.Collections.ArrayList Process(ArrayList list) 
		{
			bool bSucceeded = false;

			DisplayList("First Crack", list);
			while (!bSucceeded) 
			{
				list = JoinAllAnds(list);
				DisplayList("After joining ands", list);
				bSucceeded = true;

				int openparen = -1;
				int closeparen = -1;

				if (FindNextSet(list, ref openparen, ref closeparen))
				{
					bSucceeded = false;
					ParenRemover.DIRECTION dir = DIRECTION.BACK;

					// Removing doubled parentheses takes a pass of its own; the loop then finds
					// the group again at its new indices.
					if (!CleanExtraParens(ref list, ref openparen, ref closeparen)) 
					{
						int distOper = -1;
						// True means no token lies on either side of the group, and the loop then
						// ends without rewriting that group.
						bSucceeded = GetNextOperation(
							list, openparen, 
							closeparen, 
							ref distOper, 
							ref dir);
						if (!bSucceeded) 
						{
							list = Distribute(list, distOper, dir, openparen, closeparen);
							DisplayList("After Distribute", list);
						}
					}
				}
			}
			// Unfolds every compressed or joined element, so the result holds only plain elements,
			// operators and any parentheses left.
			return ExpandList(list);
		}
		
		/// <summary>
		/// Picks the operator and side applied to the group. "x AND (a OR b)" gives the AND before
		/// it with BACK, and "(a OR b) AND x" gives the AND after it with FORWARD.
		/// </summary>
		private bool GetNextOperation(ArrayList list, 
			int openparen, 
			int closeparen, 
			ref int distributionOperation, 
			ref ParenRemover.DIRECTION direction) 
		{
			direction = DIRECTION.BACK;
			bool ends = false;
			IToken before = null;
			IToken after = null;
			
			// By default the operator before the group is used, backwards: an AND is distributed,
			// an OR only drops the parentheses.
			if (openparen > 0) 
			{
				before = ((IToken)list[openparen - 1]);
				direction = DIRECTION.BACK;
				distributionOperation = openparen - 1;
			}
			if ((closeparen + 1) < list.Count) 
			{
				after = ((IToken)list[closeparen + 1]);
			}
			if (before == null || before is OpenParenToken) 
			{
				distributionOperation = closeparen + 1;
				ends = (after == null);
				direction = DIRECTION.FORWARD;
			}
			// An AND after the group takes precedence over an OR before it, so "x OR (a OR b) AND
			// y" distributes the AND first.
			if (before != null && after != null && after is AndToken && before is OrToken) 
			{
				distributionOperation = closeparen + 1;
				direction = DIRECTION.FORWARD;
			}
			return ends;	
		}
		
		/// <summary>
		/// Finds an innermost pair: an open paren whose first following close has no paren between
		/// them. The first pair wins unless a later one is reached by skipping a nested open paren.
		/// In "( a OR ( b OR c ) )" it returns 3 and 7.
		/// </summary>
		private bool FindNextSet(ArrayList list, ref int openparen, ref int closeparen) 
		{
			bool done = false;
			bool found = false;
			int start = 0;
			
			while(!done) 
			{
				done = true;
				for (int iter = start; iter < list.Count; iter++) 
				{
					bool foundParen = false;
					if (list[iter] is OpenParenToken) 
					{
						int interior;
						for (interior = iter + 1; !(list[interior] is CloseParenToken); interior++) 
						{
							if (list[interior] is OpenParenToken) 
							{
								iter = interior;
								foundParen = true;
							}
						}
						done = false;
						start = interior;
					   
						if (!found || foundParen) 
						{
							openparen = iter;
							closeparen = interior;
							found = true;
							break;
						}
					}
				}
			}
			return found;
		}
		
		/// <summary>
		/// Rewrites the group using the operator at distributionOperation and the operand beside
		/// it, then expands every joined element; for example [x, AND, (, a, OR, b, )] becomes [(,
		/// a, AND, x, OR, b, AND, x, )].
		/// </summary>
		private ArrayList Distribute(ArrayList list, int distributionOperation, ParenRemover.DIRECTION direction, int openparen, int closeparen) 
		{
			int forStart = -1;
			int forStop = -1;
			bool multipleOperations = false;
			
			// Once the ANDs are joined the innermost group holds only terms joined by OR, so beside
			// an OR its parentheses are simply dropped.
			if (list[distributionOperation] is OrToken) 
			{
				// The close is removed first so that openparen still points at the open paren.
				list.RemoveAt(closeparen);
				list.RemoveAt(openparen);
				return list;
			}

			// When the operand after the AND is itself a group, every pair of elements is joined,
			// so (a OR b) AND (c OR d) becomes a AND c OR a AND d OR b AND c OR b AND d.
			if (direction == DIRECTION.FORWARD && list[distributionOperation + 1] is OpenParenToken) 
			{
				int otherClose = -1;
				int counter = 1;

				// Counting depth from 1 finds the close that matches the open at
				// distributionOperation + 1, even past nested groups.
				for ( int iter = (distributionOperation + 2); iter < list.Count; iter++) 
				{
					if (list[iter] is OpenParenToken) 
					{
						counter++;
					}
					else if (list[iter] is CloseParenToken) 
					{
						counter--;
					}
					if (counter == 0) 
					{
						otherClose = iter;
						break;
					}
				}
				if (otherClose == -1) 
				{
					throw new Exception("PARSE ERROR");
				}

				multipleOperations = true;
				forStart = distributionOperation + 1;
				forStop = otherClose;
			}
			ArrayList tempelements = new ArrayList();

			for (int iter = openparen + 1; iter < closeparen; iter +=2) 
			{
				if (!multipleOperations) 
				{
					if (list[iter] is ElementToken) 
					{
						ElementToken token = new ElementToken();
						token.JoinTokens(
							(IToken)list[iter], 
							(IToken)list[distributionOperation],
							(IToken)list[(direction == DIRECTION.FORWARD) ? distributionOperation + 1 : distributionOperation - 1]);
						
						list.RemoveAt(iter);
						list.Insert(iter, token);
					}
					else 
					{
						throw new Exception("PARSE ERROR - non-element join.");
					}
				}
				else 
				{
					for (int inner = forStart + 1; inner < forStop; inner += 2) 
					{
						if (list[inner] is ElementToken) 
						{
							ElementToken token = new ElementToken();
							token.JoinTokens(
								(IToken)list[iter], 
								(IToken)list[distributionOperation],
								(IToken)list[inner]);
							tempelements.Add(token);
							if (list[inner + 1] is AndToken || list[inner + 1] is OrToken) 
							{
								tempelements.Add(list[inner + 1]);
							}
						}
						else 
						{
							throw new Exception("PARSE ERROR - non-element join.");
						}
					}
					if (list[iter + 1] is AndToken || list[iter + 1] is OrToken) 
					{
						tempelements.Add(list[iter + 1]);
					}
				}
			}

			if (direction == DIRECTION.FORWARD) 
			{
				if (forStart == -1) 
				{
					list.RemoveAt(distributionOperation + 1);
					list.RemoveAt(distributionOperation);
				}
				else 
				{
					// The operator and the right-hand group lie after this group, so they are
					// removed first and the group's indices stay valid.
					for (int iter = forStop; iter > distributionOperation - 1; iter--) 
					{
						list.RemoveAt(iter);
					}
					for (int iter = closeparen - 1; iter > openparen; iter--) 
					{
						list.RemoveAt(iter);
					}

					tempelements = ExpandList(tempelements);

					for (int iter = tempelements.Count - 1; iter > -1; iter--) 
					{
						list.Insert(openparen + 1, tempelements[iter]);
					}
				}
			}
			else 
			{
				list.RemoveAt(distributionOperation);
				list.RemoveAt(distributionOperation - 1);
			}
			list = ExpandList(list);
			return list;
		}
		
		private void DisplayList(string comment, ArrayList list) 
		{
			if (_writer != null) 
			{
				_writer.WriteLine("{0}: {1}", comment, list.Count.ToString());
				foreach (IToken token in list) 
				{
					_writer.Write(token.Text);
				}
				_writer.WriteLine("\r\n");
				_writer.Flush();
			}
		}

		/// <summary>
		/// Folds each run of ANDs and elements that starts and ends on an element into one
		/// compressed element, rescanning after each fold because indices change. In [a, AND, (,
		/// ...] nothing is folded, since the run ends on the AND.
		/// </summary>
		private ArrayList JoinAllAnds(ArrayList list) 
		{
			bool bSucceeded = false;
			while (!bSucceeded) 
			{
				bSucceeded = true;
				for (int iter = 0; iter < list.Count; iter++) 
				{
					if (list[iter] is AndToken && list[iter - 1] is ElementToken) 
					{
						int end = iter;
						while (end < list.Count && (list[end] is AndToken || list[end] is ElementToken))
						{
							end++;
						}
						if (list[end - 1] is ElementToken) 
						{
							ElementToken newtoken = new ElementToken();
							newtoken.Compress(list, iter - 1, end - 1);
							
							bSucceeded = false;
							break;
						}
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Expands the first compressed or joined element and restarts, since Expand changes the
		/// list and may insert further joined children; it ends when none remain.
		/// </summary>
		private ArrayList ExpandList(ArrayList list) 
		{
			bool done = false;
			while (!done) 
			{
				done = true;
				for (int iter = 0; iter < list.Count; iter++) 
				{
					IToken token = (IToken)list[iter];
					if (token is ElementToken && (((ElementToken)token).Compressed)) 
					{
						((ElementToken)token).Expand(list, iter);
						done = false;
						break;
					}
					else if (list[iter] is ElementToken && (((ElementToken)list[iter]).Joined)) 
					{
						((ElementToken)(list[iter])).Expand(list, iter);
						done = false;
						break;
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Strips parentheses that directly wrap the group, recursing for deeper doubling. [(, (,
		/// a, ), )] with group 1..3 becomes [(, a, )], and both indices shift down by one. Returns
		/// true if any pair was removed.
		/// </summary>
		private bool CleanExtraParens(ref ArrayList list, ref int openparen, ref int closeparen) 
		{
			bool hit = false;
			int before = openparen - 1;
			int after = closeparen + 1;

			if (before != -1 && (list[before] is OpenParenToken) && after != -1 && (list[after] is CloseParenToken)) 
			{
				hit = true;
				list.RemoveAt(after);
				list.RemoveAt(before);
				openparen = openparen - 1;
				closeparen = closeparen - 1;

				hit |= CleanExtraParens(ref list, ref openparen, ref closeparen);
			}
			return hit;
		}
	}
}
