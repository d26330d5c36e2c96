/*
 * Declares the delegates and argument types for row-updating and row-updated events. The
 * constructors pass row, command, statement type and table mapping straight to the
 * System.Data.Common base classes.
 */
using System.Data;
using System.Data.Common;

namespace Apollo {
    public delegate void ApolloRowUpdatedEventHandler  (object sender, ApolloRowUpdatedEventArgs   e);
    public delegate void ApolloRowUpdatingEventHandler (object sender, ApolloRowUpdatingEventArgs  e);

    /// <summary>
    /// Adds no members, so handlers read everything through the inherited RowUpdatedEventArgs
    /// properties.
    /// </summary>
    public class ApolloRowUpdatedEventArgs : RowUpdatedEventArgs {
        public ApolloRowUpdatedEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
            : base(row, command, statementType, tableMapping) { }
    }

    public class ApolloRowUpdatingEventArgs : RowUpdatingEventArgs {
        public ApolloRowUpdatingEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
            : base(row, command, statementType, tableMapping) { }
    }
}
