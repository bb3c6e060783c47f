/*
 * Represents one operand: either text cut from the expression or, once ParenRemover regroups the
 * list, a list of child tokens. Parse reads text up to the next unquoted AND, OR or parenthesis.
 * Compress and JoinTokens fill the children, and Expand puts copies of them back into the list.
 */
using System;
using System.Collections;

namespace Sage.Data.Pervasive
{
	public class ElementToken : IToken
	{
		private ArrayList _compressedTokens = new ArrayList();
		/// <summary>
		/// Set only by Compress; JoinTokens fills the children without setting it.
		/// </summary>
		private bool _compressed = false;
		private string _value = "";

		#region IToken Members

		public string Text
		{
			get
			{
				if (_compressedTokens.Count > 0) 
				{
					string text = "";
					for (int iter = 0; iter < _compressedTokens.Count; iter++) 
					{
						text += ((IToken)_compressedTokens[iter]).Text;
					}
					return text;
				}
				else 
				{
					return " " + _value + " ";
				}
			}
			set
			{
				_value = value;
			}
		}

		public string Parse(string expression)
		{
			ArrayList parsers = new ArrayList();
			parsers.Add(new AndToken());
			parsers.Add(new OrToken());
			parsers.Add(new OpenParenToken());
			parsers.Add(new CloseParenToken());

			string temp = expression.TrimStart(new char[]{' '});
			string result = "";
			bool hitquote = false;
			bool breakme = false;

			while (temp.Length > 0) 
			{
				int increment = 1;

				// A lone quote toggles quoted mode, in which no operator or parenthesis ends the
				// element.
				if (temp[0] == '\'')
				{
					if (temp.Length == 1 || (temp.Length > 1 && temp[1] != '\'')) 
					{
						hitquote = !hitquote;
					}
				}
				// jump past double /'key/'
				if (temp[0] == '\'' && temp.Length > 1 && temp[1] == '\'') 
				{
					// In 'it''s' the doubled quote is copied as a pair and leaves the mode
					// unchanged.
					increment = 2;
				}
				if (!hitquote) 
				{
					foreach (IToken token in parsers) 
					{
						string t = token.Parse(temp);
						if(t != temp) 
						{
							breakme = true;
							break;
						}
					}
				}
				if (breakme) 
				{
					break;
				}

				result += temp.Substring(0, increment);
				temp = temp.Substring(increment, temp.Length - increment);
			}
			_value = result;
			expression = temp;

			return expression;
		}

		public IToken Copy()
		{
			ElementToken token = new ElementToken();
			token._value = _value;
			token._compressed = _compressed;
			foreach (IToken token1 in _compressedTokens) 
			{
				token._compressedTokens.Add(token1.Copy());
			}

			return token;
		}

		#endregion
		public void JoinTokens(IToken token1, IToken opToken, IToken token2) 
		{
			_compressedTokens.Clear();
			_compressedTokens.Add(token1.Copy());
			_compressedTokens.Add(opToken.Copy());
			_compressedTokens.Add(token2.Copy());
		}

		/// <summary>
		/// Moves list[opentoken..closetoken] into this token's children and inserts this token at
		/// opentoken, removing from the top index down; for example [a, AND, b, OR, c] with 0 and 2
		/// becomes [this, OR, c].
		/// </summary>
		public System.Collections.ArrayList Compress(ArrayList list, int opentoken, int closetoken) 
		{
			for (int iter = opentoken; iter < closetoken + 1; iter++) 
			{
				_compressedTokens.Add(((IToken)list[iter]).Copy());
			}
			for (int iter = closetoken; iter > opentoken - 1; iter--) 
			{
				list.RemoveAt(iter);
			}
			_compressed = true;
			list.Insert(opentoken, this);
			return list;
		}

		/// <summary>
		/// Callers pass this token's own index, so copies of the children take its place. Nested
		/// joined children remain joined, which is why ExpandList repeats.
		/// </summary>
		public ArrayList Expand(ArrayList list, int at) 
		{
			if (_compressedTokens.Count != 0) 
			{
				list.Remove(this);
				foreach (IToken token in _compressedTokens) 
				{
					list.Insert(at++, token.Copy());
				}
				_compressed = false;
				_compressedTokens.Clear();
			}
			return list;
		}

		public bool Compressed 
		{
			get 
			{
				return _compressed;
			}
		}
		public bool Joined 
		{
			get 
			{
				return _compressedTokens.Count > 0;
			}
		}
	}
}
