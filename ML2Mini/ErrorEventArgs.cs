/*
 * Carries an error kind and its text as event data. Both are set once in the constructor and are
 * read-only to callers afterwards, because the setters are private.
 */
using System;

namespace ML2Mini
{
    public class ErrorEventArgs : EventArgs
    {
        /// <summary>
        /// GeneralError is the only named kind.
        /// </summary>
        public enum ErrorType
        {
            GeneralError
        }

        private ErrorType _errorType;
        private string _description;

        public ErrorType type
        {
            get { return _errorType; }
            private set { _errorType = value; }
        }

        public string description
        {
            get { return _description; }
            private set { _description = value; }
        }

        public ErrorEventArgs(ErrorType errorType, string errorDescription)
        {
            this.type = errorType;
            this.description = errorDescription;
        }
    }
}
