/*
 * Runs the filter pipeline end to end: Tokenizer.Tokenize turns filter text into typed tokens,
 * Validator.Validate accepts or rejects them and GetErrorToken names the token it stopped at, and
 * ParenRemover.Process rewrites valid text as ORs of AND terms. Results are checked by token type
 * or by the text Join builds, so expected strings keep every space the tokens carry.
 */
using System;
using System.Collections;
using System.IO;
using Sage.Data.Pervasive;
using Xunit;

namespace Filters.Tests
{
	public class FilterTests
	{
		/// <summary>
		/// Concatenates each token's Text in list order, so spacing in the expected strings comes
		/// from the tokens themselves.
		/// </summary>
		private static string Join(ArrayList list)
		{
			string text = "";
			foreach (IToken token in list) 
			{
				text += token.Text;
			}
			return text;
		}

		[Fact]
		public void TokenizeKeepsQuotedTextInItsTerm()
		{
			// Doubled quotes and an AND inside quotes stay in one element, and lower-case and is
			// still an operator.
			ArrayList list = Tokenizer.Tokenize("Name = 'O''Neil' and City = 'A AND B' OR (x)");

			Type[] expected = { typeof(ElementToken), typeof(AndToken), typeof(ElementToken), typeof(OrToken),
				typeof(OpenParenToken), typeof(ElementToken), typeof(CloseParenToken) };
			Assert.Equal(expected.Length, list.Count);
			for (int iter = 0; iter < expected.Length; iter++) 
			{
				Assert.IsType(expected[iter], list[iter]);
			}
			Assert.Equal(" Name = 'O''Neil' ", ((IToken)list[0]).Text);
			Assert.Equal(" City = 'A AND B' ", ((IToken)list[2]).Text);
		}

		[Fact]
		public void ValidateNamesTheBadToken()
		{
			Assert.True(new Validator().Validate(Tokenizer.Tokenize("a AND (b OR c)")));

			Validator validator = new Validator();
			// A close paren straight after OR is the token reported.
			Assert.False(validator.Validate(Tokenizer.Tokenize("(a OR )")));
			Assert.IsType<CloseParenToken>(validator.GetErrorToken());

			Assert.False(new Validator().Validate(Tokenizer.Tokenize("(a OR b")));

			validator = new Validator();
			Assert.False(validator.Validate(Tokenizer.Tokenize("a ) OR ( b")));
			Assert.IsType<CloseParenToken>(validator.GetErrorToken());

			// Built by hand so the list ends on an operator with no term after it.
			ArrayList dangling = new ArrayList();
			dangling.Add(new ElementToken());
			dangling.Add(new AndToken());
			Assert.False(new Validator().Validate(dangling));
		}

		[Fact]
		public void ProcessFlattensTheFilter()
		{
			ParenRemover remover = new ParenRemover();
			// (a OR b) AND (c OR d) expands to all four pairings inside one group; ((a)) collapses
			// to one group.
			Assert.Equal(" (  a  &&  c  ||  a  &&  d  ||  b  &&  c  ||  b  &&  d  ) ", Join(remover.Process("(a OR b) AND (c OR d)")));
			Assert.Equal(" (  a  ) ", Join(remover.Process("((a))")));

			// Unbalanced input makes Process throw this message instead of returning a list.
			Exception e = Assert.Throws<Exception>(() => remover.Process("(a OR b"));
			Assert.Equal("Invalid filters - unable to validate.", e.Message);
			e = Assert.Throws<Exception>(() => remover.Process("a ) OR ( b"));
			Assert.Equal("Invalid filters - unable to validate.", e.Message);
		}

		[Fact]
		public void ProcessKeepsTheMeaningBesideAnOrAndInNestedGroups()
		{
			ParenRemover remover = new ParenRemover();
			// Only the grouped side of each OR is expanded, with the outside term written after
			// each part: a AND (b OR c) gives b && a || c && a.
			Assert.Equal(" b  &&  a  ||  c  &&  a  ||  e  &&  d  ||  f  &&  d ", Join(remover.Process("a AND (b OR c) OR d AND (e OR f)")));
			Assert.Equal(" a  ||  b  ||  d  &&  c  ||  e  &&  c ", Join(remover.Process("(a OR b) OR c AND (d OR e)")));
			Assert.Equal(" (  a  &&  c  &&  e  ||  a  &&  d  &&  e  ||  b  &&  c  &&  e  ||  b  &&  d  &&  e  ) ", Join(remover.Process("((a OR b) AND ((c OR d) AND e))")));
			Assert.Equal(" x  ||  y  &&  w  ||  z  &&  w ", Join(remover.Process("x OR (y OR z) AND w")));
			Assert.Equal(" (  Age > 30  &&  Name = 'Smith'  ||  City = 'Leeds'  &&  Name = 'Smith'  ) ", Join(remover.Process("Name = 'Smith' AND (Age > 30 OR City = 'Leeds')")));
		}

		[Fact]
		public void DebugTracesEachStep()
		{
			string path = Path.GetTempFileName();
			try 
			{
				ParenRemover remover = new ParenRemover();
				remover.BeginDebug(path);
				remover.Process("(a OR b) AND c");
				remover.EndDebug();

				string trace = File.ReadAllText(path);
				Assert.Contains("First Crack", trace);
				Assert.Contains("After joining ands", trace);
				Assert.Contains("After Distribute", trace);

				// After EndDebug the same remover still processes input.
				Assert.Equal(" a  ||  b ", Join(remover.Process("a OR b")));
			}
			finally 
			{
				File.Delete(path);
			}
		}
	}
}
