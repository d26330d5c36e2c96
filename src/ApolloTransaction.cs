/*
 * Implements IDbTransaction with fixed answers: ReadCommitted isolation, a null connection, and
 * empty Commit, Rollback and Dispose bodies.
 */
using System.Data;

namespace Apollo {
    public class ApolloTransaction : IDbTransaction {
        public IsolationLevel IsolationLevel { get { return IsolationLevel.ReadCommitted; } }
        public IDbConnection Connection { get { return null; } }
        public void   Dispose() { }
        public void   Commit() { }
        public void   Rollback() { }
    }
}
