/*
 * Checks that tokens alternate between operands and AND or OR, that parentheses balance and that
 * no operator is left trailing, using a two-state machine that walks the list once. Its state
 * persists between calls, and ParenRemover uses a new Validator each time.
 */
using System.Collections;

namespace Sage.Data.Pervasive
{
	public class Validator
	{
		private enum VALIDATION_STATES
		{
			START_STATE,
			NEED_SYMBOL_OR_OPEN_PAREN,
			NEED_AND_OR_OR_OR_CLOSE_PAREN,
			ACCEPT_STATE
		};
		
		/// <summary>
		/// True after an AND or OR until an operand follows; if it is still true at the end, a
		/// trailing operator is left.
		/// </summary>
		private bool _openLogic = false;
		private int _parenCount = 0;
		private VALIDATION_STATES _state = VALIDATION_STATES.START_STATE;
		private IToken _errorToken = null;

		public bool Validate(ArrayList tokens)
		{
			if (_state == VALIDATION_STATES.START_STATE) 
			{
				_state = VALIDATION_STATES.NEED_SYMBOL_OR_OPEN_PAREN;
			}
			bool validation = true;

			foreach (IToken token in tokens) 
			{
				switch (_state) 
				{
					case VALIDATION_STATES.NEED_SYMBOL_OR_OPEN_PAREN:
						validation = NeedSymbolOrOpenParen(token);
						break;
					case VALIDATION_STATES.NEED_AND_OR_OR_OR_CLOSE_PAREN:
						validation = NeedAndOrOrOrCloseParen(token);
						break;
				}
				if (!validation) 
				{
					_errorToken = token;
					break;
				}
			}
			
			// An empty list passes, because no token changes the count or the pending-operator
			// flag.
			if ((validation == false) || (_parenCount != 0) || (_openLogic))
			{
				validation = false;
			}
			else 
			{
				_state = VALIDATION_STATES.ACCEPT_STATE;
				validation = true;
			}
			return validation;
		}

		private bool NeedAndOrOrOrCloseParen(IToken token)
		{
			bool good = false;
			
			if (token is AndToken || token is OrToken || token is CloseParenToken) 
			{
				_state = VALIDATION_STATES.NEED_SYMBOL_OR_OPEN_PAREN;
				good = true;
				if (token is CloseParenToken) 
				{
					_state = VALIDATION_STATES.NEED_AND_OR_OR_OR_CLOSE_PAREN;
					// A close before its open drives the count below zero and fails at that token.
					_parenCount--;
					good = _parenCount >= 0;
				}
				else 
				{
					_openLogic = true;
				}
			}
			
			return good;
		}

		private bool NeedSymbolOrOpenParen(IToken token)
		{
			bool good = false;
			if (token is ElementToken || token is OpenParenToken) 
			{
				_state = VALIDATION_STATES.NEED_AND_OR_OR_OR_CLOSE_PAREN;
				good = true;
				// An open paren keeps the machine expecting an operand, so "((a))" is accepted.
				if (token is OpenParenToken) 
				{
					_parenCount++;
					_state = VALIDATION_STATES.NEED_SYMBOL_OR_OPEN_PAREN;
				}
				else 
				{
					_openLogic = false;
				}
			}
			return good;
		}

		/// <summary>
		/// Returns the token that was rejected, or null when no token was rejected.
		/// </summary>
		public IToken GetErrorToken() 
		{
			return _errorToken;
		}
	}
}
