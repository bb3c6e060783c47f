using System;
using System.Collections;
using Sage.Data.Pervasive;

namespace Example
{
	/// <summary>
	/// Flattens the filter given as the first argument and prints it; a second argument names a
	/// file that traces each step.
	/// </summary>
	public class Program
	{
		public static int Main(string[] args)
		{
			ParenRemover remover = new ParenRemover();
			if (args.Length > 1) 
			{
				remover.BeginDebug(args[1]);
			}
			try 
			{
				ArrayList list = remover.Process(args[0]);
				string text = "";
				foreach (IToken token in list) 
				{
					text += token.Text;
				}
				Console.WriteLine(text);
				return 0;
			}
			catch (Exception e) 
			{
				Console.WriteLine(e.Message);
				return 1;
			}
			finally 
			{
				if (args.Length > 1) 
				{
					remover.EndDebug();
				}
			}
		}
	}
}
