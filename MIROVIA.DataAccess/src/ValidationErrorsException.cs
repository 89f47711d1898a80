/*
 * Carries a ValidationErrorType alongside the usual message and inner exception. Every constructor
 * sets ErrorType, which cannot change afterwards.
 */
using System;

namespace MIROVIA.DataAccess
{
    [Serializable]
    public class ValidationErrorsException : Exception
    {
        public ValidationErrorType ErrorType { get; }

        public ValidationErrorsException(ValidationErrorType c)
        {
            ErrorType = c;
        }

        public ValidationErrorsException(ValidationErrorType c, string e) : base(e)
        {
            ErrorType = c;
        }

        public ValidationErrorsException(ValidationErrorType c, string e, Exception f) : base(e, f)
        {
            ErrorType = c;
        }
    }
}
