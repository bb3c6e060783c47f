/*
 * Matches a ")" after any leading spaces and returns the text after it; input that does not match
 * comes back unchanged.
 */
using System;


namespace Sage.Data.Pervasive
{
	public class CloseParenToken : IToken
	{
		#region IToken Members

		public string Text
		{
			get
			{
				return " ) ";
			}
			set
			{
			}
		}

		public string Parse(string expression)
		{
			// Trimming lets ElementToken end an element at " )" as well as at ")".
			string temp = expression.TrimStart(new char[]{' '});
			if (temp[0] == ')') 
			{
				expression = temp;
				expression = expression.Substring(1, expression.Length - 1);
			}
			return expression;
		}

		public IToken Copy()
		{
			return new CloseParenToken();
		}

		#endregion
	}
}
