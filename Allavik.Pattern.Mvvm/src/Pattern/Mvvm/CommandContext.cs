namespace Allavik.Pattern.Mvvm {
    ///<summary>
    ///Represents information related to executing command.
    ///</summary>
    public class CommandContext {
        #region Fields
        private ViewModelCommand command;

        private long executionId;
        #endregion
        #region Constructors
        /// <summary>
        /// Only code in this library creates contexts; the id is stored unchecked, so zero or
        /// negative values pass through.
        /// </summary>
        internal CommandContext(ViewModelCommand command, long executionId) {
            if (command == null) {
                throw Error.ArgumentNull(nameof(command));
            }
            this.command = command;
            this.executionId = executionId;
        }
        #endregion
        #region Properties
        ///<summary>
        ///Gets the command related to executing command.
        ///</summary>
        public ViewModelCommand Command {
            get {
                return this.command;
            }
        }

        ///<summary>
        ///Gets the ID of the command executing.
        ///</summary>
        public long ExecutionId {
            // Stays fixed for the context's lifetime, so it can tell one execution of the same
            // command apart from another.
            get {
                return this.executionId;
            }
        }
        #endregion
    }
}
