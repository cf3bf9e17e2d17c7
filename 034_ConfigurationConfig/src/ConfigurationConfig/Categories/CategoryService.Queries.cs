/*
 * Gives CategoryService its database plumbing and its tree node type. Every query runs through a
 * DbSession. A service built with a transaction borrows it, so its Commit calls do nothing and its
 * sessions release nothing. A service built with null opens a new connection and transaction for
 * each call, commits when asked and disposes both. CategoryNode holds one loaded category together
 * with its parent and a child list that grows as the tree is built.
 */
using System;
using System.Collections.Generic;
using System.Data;
using UdPluginApi.Framework;

namespace ConfigurationConfig.Categories
{
    partial class CategoryService
    {
        /// <summary>
        /// Id 0 means no category; Contains and LoadItem treat it as a virtual root above every
        /// category.
        /// </summary>
        public const int Unassigned = 0;

        /// <summary>
        /// With a null transaction, each method call opens its own connection through this factory.
        /// </summary>
        private readonly IUdDbConnectionFactory appDbFactory;
        private readonly IDbTransaction transaction;

        public CategoryService(IUdDbConnectionFactory appDbFactory, IDbTransaction dbTransaction)
        {
            this.appDbFactory = appDbFactory;
            this.transaction = dbTransaction;
        }

        /// <summary>
        /// If BeginTransaction throws, disposeConnection is still true, so the finally block
        /// disposes the new connection. Once the session is returned, it owns both the connection
        /// and the transaction.
        /// </summary>
        private DbSession CreateDbContext()
        {
            if(this.transaction != null) return new DbSession(this.transaction, false);

            bool disposeConnection = true;
            IDbConnection connection = null;
            try
            {
                connection = appDbFactory.CreateConnection();
                IDbTransaction transaction = connection.BeginTransaction();
                disposeConnection = false;
                return new DbSession(transaction, true);
            }
            finally
            {
                if(disposeConnection && connection != null) connection.Dispose();
            }
        }

        private sealed partial class CategoryNode : ITreeNode<int, string>
        {
            private readonly ITreeNode<int, string> parent;
            private readonly List<ITreeNode<int, string>> children;
            private readonly KeyValuePair<int, string> value;

            /// <summary>
            /// Parent and value are fixed here; children are added later through AddChild while
            /// LoadTree walks the rows.
            /// </summary>
            internal CategoryNode(ITreeNode<int, string> parent, KeyValuePair<int, string> value)
            {
                this.parent = parent;
                this.children = new List<ITreeNode<int, string>>();
                this.value = value;
            }

            public KeyValuePair<int, string> Item => value;

            public ITreeNode<int, string> Parent => parent;

            public IEnumerable<ITreeNode<int, string>> Nodes => children;

            internal void AddChild(ITreeNode<int, string> child)
            {
                children.Add(child);
            }
        }

        private sealed partial class DbSession : IDisposable
        {
            private readonly IDbTransaction transaction;
            private readonly bool ownsConnection;

            internal DbSession(IDbTransaction transaction, bool ownsConnection)
            {
                this.transaction = transaction;
                this.ownsConnection = ownsConnection;
            }

            /// <summary>
            /// Binding each command to the session's transaction keeps every statement of one
            /// method inside the same transaction.
            /// </summary>
            internal IDbCommand CreateCommand()
            {
                IDbCommand command = this.transaction.Connection.CreateCommand();
                command.Transaction = this.transaction;
                return command;
            }

            /// <summary>
            /// Only an owned session commits; a borrowed transaction is committed by its owner.
            /// </summary>
            internal void Commit()
            {
                if(this.ownsConnection) this.transaction.Commit();
            }

            /// <summary>
            /// An owned session that was never committed is disposed without a commit. A borrowed
            /// session leaves the transaction and connection to whoever began them.
            /// </summary>
            public void Dispose()
            {
                if(this.ownsConnection)
                {
                    // The connection is read before the transaction is disposed, so it can still
                    // be reached and disposed afterwards.
                    IDbConnection connection = this.transaction.Connection;
                    this.transaction.Dispose();
                    if(connection != null) connection.Dispose();
                }
            }
        }
    }
}
