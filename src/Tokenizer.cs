/*
 * Splits a filter string into tokens, each time taking the first parser whose Parse changes the
 * remaining text.
 */
using System;
using System.Collections;

namespace Sage.Data.Pervasive
{
	public class Tokenizer
	{
		public static ArrayList Tokenize(string expression)
		{
			ArrayList list = new ArrayList();
			expression = expression.Trim();

			ArrayList parsers = new ArrayList();
			parsers.Add(new OpenParenToken());
			parsers.Add(new CloseParenToken());
			parsers.Add(new AndToken());
			parsers.Add(new OrToken());
			// ElementToken comes last because it accepts whatever the operator and parenthesis
			// parsers reject.
			parsers.Add(new ElementToken());
			
			while (expression.Length > 0) 
			{
				foreach (IToken token in parsers)
				{
					string test = token.Parse(expression);
					if (test != expression) 
					{
						expression = test;
						// Copies are stored because these parser instances, including
						// ElementToken's value, are reused on the next pass.
						list.Add(token.Copy());
						break;
					}
				}
			}
			
			return list;
		}
	}
}
