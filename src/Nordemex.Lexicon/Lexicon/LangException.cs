/*
 * Exception that carries a category from ExceptionTypes as well as an optional message; each
 * constructor stores the category given, and Translator throws it with DatabaseError or
 * IntegrityError.
 */
using System;

namespace Nordemex.Lexicon
{
    /// <summary>
    /// a Description of LangException.
    /// </summary>
    public class LangException : Exception
    {
        // constructor
        public LangException(ExceptionTypes eType) : base()
        {
            m_exceptionType = eType;
        }
        public LangException(ExceptionTypes eType, string msg) : base(msg)
        {
            m_exceptionType = eType;
        }

        public enum ExceptionTypes
        {
            NoError = 0,
            InitializationError = 1,
            /// <summary>
            /// The members after InitializationError count on from 1, so DatabaseError is 2,
            /// IntegrityError 3 and UnknownError 4.
            /// </summary>
            DatabaseError,
            IntegrityError,
            UnknownError
        } // enum ExceptionTypes

        public LangException.ExceptionTypes m_exceptionType = LangException.ExceptionTypes.NoError;
    } // class LangException
} // namespace Nordemex.Lexicon
