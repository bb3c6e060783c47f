/*
 * Matches a leading " AND " without regard to case and consumes it, while Text always renders " &&
 * " and ignores assignments.
 */
using System;

namespace Sage.Data.Pervasive
{
	public class AndToken : IToken
	{
		#region IToken Members

		public string Text
		{
			get
			{
				return " && ";
			}
			set
			{
			}
		}

		public string Parse(string expression)
		{
			if (" AND ".Length > expression.Length) 
			{
				return expression;
			}
			string temp = expression.ToUpper();
			// The surrounding spaces are required, so in "a AND(b)" the word stays inside the
			// element text.
			if (temp.Substring(0, " AND ".Length) == " AND ") 
			{
				expression = expression.Substring(" AND ".Length, expression.Length - " AND ".Length);
			}
			return expression;
		}

		public IToken Copy()
		{
			return new AndToken();
		}

		#endregion
	}
}
