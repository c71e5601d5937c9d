/*
 * Exception that carries the name of the invalid property alongside the message.
 */
using System;

namespace Dorlavex.Controllers.API.Users
{
    public class UserValidationException : System.Exception
    {
        private string property;
        private string message;

        public string Property { get { return property; } }
        /// <summary>
        /// Returns the same text that was passed to the base constructor, so reading Message
        /// through the base type gives the same result.
        /// </summary>
        public string Message { get { return message; } }

        public UserValidationException(string property, string message) : base(message)
        {
            this.property = property;
            this.message = message;

        }
    }
}
