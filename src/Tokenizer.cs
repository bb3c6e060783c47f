using System;
using System.Collections;

namespace Sage.Data.Pervasive
{
	public class Tokenizer
	{
		/// <summary>
		/// Order matters: parens and operators are tried before ElementToken, which takes any other
		/// text. Each pass must shorten the string or the loop does not end.
		/// </summary>
		public static ArrayList Tokenize(string expression)
		{
			ArrayList list = new ArrayList();
			expression = expression.Trim();

			ArrayList sections = new ArrayList();
			sections.Add(new OpenParenToken());
			sections.Add(new CloseParenToken());
			sections.Add(new AndToken());
			sections.Add(new OrToken());
			sections.Add(new ElementToken());
			
			while (expression.Length > 0) 
			{
				foreach (IToken token in sections)
				{
					string test = token.Parse(expression);
					if (test != expression) 
					{
						expression = test;
						list.Add(token.Copy());
						break;
					}
				}
			}
			
			return list;
		}
	}
}
