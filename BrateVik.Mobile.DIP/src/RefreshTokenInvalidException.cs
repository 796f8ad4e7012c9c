/*
 * Exception type with an optional message passed through to the base Exception.
 */
using System;

namespace BrateVik.Mobile.DIP
{
    public class RefreshTokenInvalidException : Exception
    {
        public RefreshTokenInvalidException()
        {

        }
        public RefreshTokenInvalidException(string message) : base(message)
        {

        }
    }
}
