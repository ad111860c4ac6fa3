/*
 * Exception for a command that was looked up by name and not found. The name is put into the
 * message through a resource format string and is kept for CommandName. GetObjectData writes the
 * name into the serialization data, and the protected constructor reads it back.
 */
using System;
using System.Runtime.Serialization;

namespace Allavik.Pattern.Mvvm
{
    [Serializable]
    public class CommandNotFoundException : Exception
    {
        /// <summary>
        /// Key for the name in the serialization data; GetObjectData and the serialization
        /// constructor must use the same key.
        /// </summary>
        private const string commandNameName = "CommandName";
        private string commandName;

        public CommandNotFoundException() { }

        public CommandNotFoundException(string commandName)
            : base(string.Format(global::Allavik.Properties.Resources.CommandNotFound, commandName))
        {
            if (commandName == null)
            {
                throw Error.ArgumentNull("commandName");
            }
            this.commandName = commandName;
        }

        public CommandNotFoundException(string message, Exception innerException) : base(message, innerException) { }
        protected CommandNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            this.commandName = info.GetString(commandNameName);
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(commandNameName, commandName);
        }

        public string CommandName
        {
            get { return commandName; }
        }
    }
}
