/*
 * Parse returns its input unchanged when nothing matches, so callers detect a match by comparing
 * strings.
 */
namespace Sage.Data.Pervasive
{
	public interface IToken
	{
		string Text
		{
			get;set;
		}
		string Parse(string expression);
		IToken Copy();
	}
}
