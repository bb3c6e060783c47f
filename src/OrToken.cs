/*
 * Matches a leading " OR " without regard to case and consumes it, while Text always renders " ||
 * " and ignores assignments.
 */
using System;

namespace Sage.Data.Pervasive
{
	public class OrToken : IToken
	{
		#region IToken Members

		public string Text
		{
			get
			{
				return " || ";
			}
			set
			{
			}
		}

		public string Parse(string expression)
		{
			// Text shorter than the four-character pattern cannot match, and returning early keeps
			// Substring within range.
			if (" OR ".Length > expression.Length) 
			{
				return expression;
			}
			string temp = expression.ToUpper();

			if (temp.Substring(0, " OR ".Length) == " OR ") 
			{
				expression = expression.Substring(" OR ".Length, expression.Length - " OR ".Length);
			}
			return expression;
		}

		public IToken Copy()
		{
			return new OrToken();
		}

		#endregion
	}
}
