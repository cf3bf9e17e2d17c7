/*
 * Stores a category hierarchy as a nested set: each row's LFT and RGT bound the LFT values of all
 * its descendants. The hierarchy is exposed through ICategoryTree and ITree. Each method opens a
 * DbSession and runs its SQL on one command; writes call Commit before the session is disposed, so
 * a multi-step change lands as one unit when the session owns its transaction. Inserts and deletes
 * shift the LFT and RGT values of later rows, so the ranges stay nested. LoadTree rebuilds node
 * objects from the rows, and GetSelector and ShowEditor are the static entry points.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Windows.Forms;
using UdPluginApi.Framework;

namespace ConfigurationConfig.Categories
{
    public partial class CategoryService : ICategoryTree, ITree<int, string>
    {
        /// <summary>
        /// Virtual entry whose id equals Unassigned and whose name is null; GetSelector puts it
        /// first when no root is chosen.
        /// </summary>
        private static readonly KeyValuePair<int, string> UnkownCategory = new KeyValuePair<int, string>(0, null);

        /// <summary>
        /// Loads the tree through a service with no transaction, so the load uses its own
        /// connection. When root is Unassigned, the list holds the virtual entry followed by every
        /// top-level node. Otherwise it holds only the node that FindNode returns for root. An
        /// empty list, as when FindNode returns null, throws ArgumentException.
        /// </summary>
        public static ISelectCategory<int, string> GetSelector(IUdDbConnectionFactory appDbFactory, int root)
        {
            CategoryService service = new CategoryService(appDbFactory, null);
            List<ITreeNode<int, string>> nodes = new List<ITreeNode<int, string>>();
            ITreeNode<int, string>[] categories = ((ITree<int, string>) service).LoadTree();
            if(root == CategoryService.Unassigned)
            {
                nodes.Add(new CategoryNode(null, UnkownCategory));
                nodes.AddRange(categories);
            }
            else
            {
                ITreeNode<int, string> node = ConnectionExtensions.FindNode<int, string>(categories, root);
                if(node != null) nodes.Add(node);
            }

            if(!CollectionChecks.HasItems(nodes)) throw new ArgumentException();

            return new CategorySelector(nodes);
        }

        public static void ShowEditor(IUdDbConnectionFactory appDbFactory, IWin32Window owner)
        {
            // The editor passes in its own transaction through this factory. Services it creates
            // then share that transaction, and their Commit calls do nothing, leaving the
            // transaction to its owner.
            Func<IDbTransaction, ICategoryTree> factory = transaction => new CategoryService(appDbFactory, transaction);

            // ShowDialog is modal, and the using block disposes the form once the dialog closes.
            using(CategoryEditorForm editor = new CategoryEditorForm(appDbFactory, factory))
            {
                editor.ShowDialog(owner);
            }
        }

        /// <summary>
        /// Tells whether category b lies in a's subtree; b equal to a counts, since a row's LFT
        /// lies in its own range. For example, a at 1..6 and b at 4..5 gives 4 between 1 and 6, so
        /// the result is true. An unknown id on either side makes the EXISTS false.
        /// </summary>
        bool ITree<int, string>.Contains(int a, int b)
        {
            // Every category is contained within the virtual root
            if(a == CategoryService.Unassigned) return true;

            // The virtual root is not contained in any category
            if(b == CategoryService.Unassigned) return false;

            using(DbSession context = this.CreateDbContext())
            using(IDbCommand command = context.CreateCommand())
            {
                command.CommandText = @"SELECT CASE WHEN EXISTS(SElECT 1 FROM CATEGORIES AS PARENT, CATEGORIES AS CHILD WHERE PARENT.CATEGORYID = @PARENT AND CHILD.CATEGORYID = @CHILD AND CHILD.LFT BETWEEN PARENT.LFT AND PARENT.RGT) THEN 1 ELSE 0 END";
                ConnectionExtensions.AddParameter(command, @"@PARENT", DbType.Int32).Value = a;
                ConnectionExtensions.AddParameter(command, @"@CHILD", DbType.Int32).Value = b;

                return Convert.ToInt32(command.ExecuteScalar()) == 1;
            }
        }

        /// <summary>
        /// Returns every category id with its LFT, in LFT order, which is a depth-first order with
        /// each parent before its descendants.
        /// </summary>
        CategoryLinks ICategoryTree.LoadBreadcrumbs()
        {
            List<KeyValuePair<int, int>> breadcrumbs = new List<KeyValuePair<int, int>>();

            using(DbSession context = this.CreateDbContext())
            using(IDbCommand command = context.CreateCommand())
            {
                command.CommandText = @"SELECT CATEGORYID, CATEGORIES.LFT FROM CATEGORIES ORDER BY LFT";

                using(IDataReader reader = command.ExecuteReader())
                {
                    int indexOfCategoryID = reader.GetOrdinal(@"CATEGORYID");
                    int indexOfLFT = reader.GetOrdinal(@"LFT");
                    while(reader.Read())
                    {
                        int category = reader.GetInt32(indexOfCategoryID);
                        int number = reader.GetInt32(indexOfLFT);
                        breadcrumbs.Add(new KeyValuePair<int, int>(category, number));
                    }
                }
            }

            return new CategoryLinks(breadcrumbs);
        }

        /// <summary>
        /// Returns the same pairs as LoadBreadcrumbs, but only for rows with LFT + 1 &lt; RGT, that
        /// is, categories with at least one child, since a leaf has RGT = LFT + 1. For example, a
        /// row at 2..3 is left out and a row at 2..7 is kept.
        /// </summary>
        CategoryLinks ICategoryTree.GetAllNodes()
        {
            List<KeyValuePair<int, int>> redirectedTasks = new List<KeyValuePair<int, int>>();

            using(DbSession context = this.CreateDbContext())
            using(IDbCommand command = context.CreateCommand())
            {
                command.CommandText = @"SELECT CATEGORYID, CATEGORIES.LFT FROM CATEGORIES WHERE LFT + 1 < RGT ORDER BY LFT";

                using(IDataReader reader = command.ExecuteReader())
                {
                    int indexOfCategoryID = reader.GetOrdinal(@"CATEGORYID");
                    int indexOfLFT = reader.GetOrdinal(@"LFT");
                    while(reader.Read())
                    {
                        int category = reader.GetInt32(indexOfCategoryID);
                        int number = reader.GetInt32(indexOfLFT);
                        redirectedTasks.Add(new KeyValuePair<int, int>(category, number));
                    }
                }
            }

            return new CategoryLinks(redirectedTasks);
        }

        /// <summary>
        /// Renames one category and returns true only when exactly one row changed, so an unknown
        /// id gives false. The name parameter is sized to 50.
        /// </summary>
        bool ITree<int, string>.Update(int item, string value)
        {
            using(DbSession context = this.CreateDbContext())
            using(IDbCommand command = context.CreateCommand())
            {
                command.CommandText = @"UPDATE CATEGORIES SET NAMN = @NAMN WHERE CATEGORYID = @CATEGORY";
                ConnectionExtensions.AddParameter(command, @"@NAMN", DbType.String, 50).Value = value;
                ConnectionExtensions.AddParameter(command, @"@CATEGORY", DbType.Int32).Value = item;

                int rows = command.ExecuteNonQuery();
                context.Commit();
                return rows == 1;
            }
        }

        /// <summary>
        /// Inserts a new last child under parent and returns its identity. The parent's RGT becomes
        /// the new row's LFT. To open that slot, every RGT at or above it (the parent's own
        /// included) and every LFT at or above it move up by 2. For example, a parent at 1..2 gives
        /// rgt 2; the parent becomes 1..4 and the child takes 2..3.
        /// </summary>
        int ITree<int, string>.AddChild(int parent, string value)
        {
            using(DbSession context = this.CreateDbContext())
            using(IDbCommand command = context.CreateCommand())
            {
                command.CommandText = @"SELECT RGT FROM CATEGORIES WHERE CATEGORYID = @PARENT";
                ConnectionExtensions.AddParameter(command, @"@PARENT", DbType.Int32).Value = parent;

                object rgtResult = command.ExecuteScalar();
                // An unknown parent id yields no value, so the method throws before anything is
                // changed.
                if(rgtResult == null || rgtResult == DBNull.Value) throw new ArgumentException(@"Null value for RGT");

                int rgt = Convert.ToInt32(rgtResult);
                // Added once so that both shift updates below reuse it; the parameters are cleared
                // before the insert adds them again.
                ConnectionExtensions.AddParameter(command, @"@RGT", DbType.Int32).Value = rgt;

                command.CommandText = @"UPDATE CATEGORIES SET RGT = RGT + 2 WHERE RGT >= @RGT";
                command.ExecuteNonQuery();

                command.CommandText = @"UPDATE CATEGORIES SET LFT = LFT + 2 WHERE LFT >= @RGT";
                command.ExecuteNonQuery();

                command.Parameters.Clear();
                // The insert runs after both shifts, so the new row's own LFT and RGT are not
                // moved by them.
                command.CommandText = @"INSERT INTO CATEGORIES (NAMN, LFT, RGT) VALUES(@NAMN, @RGT, @RGT+1)";
                ConnectionExtensions.AddParameter(command, @"@NAMN", DbType.String, 50).Value = value;
                ConnectionExtensions.AddParameter(command, @"@RGT", DbType.Int32).Value = rgt;
                ConnectionExtensions.AddParameter(command, @"@MAX", DbType.Int32).Value = rgt + 1;
                command.ExecuteNonQuery();

                command.Parameters.Clear();
                // @@IDENTITY returns the last identity value generated on this connection, which
                // here is the id of the row just inserted.
                command.CommandText = @"SELECT @@IDENTITY";

                int child = Convert.ToInt32(command.ExecuteScalar());
                context.Commit();
                return child;
            }
        }

        /// <summary>
        /// Appends a new top-level row after the largest RGT. On an empty table max is 0, so the
        /// row gets 1..2.
        /// </summary>
        int ITree<int, string>.AddRoot(string value)
        {
            using(DbSession context = this.CreateDbContext())
            using(IDbCommand command = context.CreateCommand())
            {
                command.CommandText = @"SELECT MAX(RGT) FROM CATEGORIES";

                object maxResult = command.ExecuteScalar();
                int max = maxResult == null || maxResult == DBNull.Value ? 0 : Convert.ToInt32(maxResult);

                // The new row takes max+1..max+2, past every existing range, so no other row needs
                // shifting. For example, a max of 8 gives 9..10.
                command.CommandText = @"INSERT INTO CATEGORIES (NAMN, LFT, RGT) VALUES(@NAMN, @RGT, @RGT+1)";
                ConnectionExtensions.AddParameter(command, @"@NAMN", DbType.String, 50).Value = value;
                ConnectionExtensions.AddParameter(command, @"@RGT", DbType.Int32).Value = max + 1;
                ConnectionExtensions.AddParameter(command, @"@MAX", DbType.Int32).Value = max + 2;
                command.ExecuteNonQuery();

                command.Parameters.Clear();
                command.CommandText = @"SELECT @@IDENTITY";

                int child = Convert.ToInt32(command.ExecuteScalar());
                context.Commit();
                return child;
            }
        }

        /// <summary>
        /// Removes item and, when recursive, its whole subtree, then closes the gap it leaves.
        /// Width counts the LFT/RGT numbers the subtree uses. A leaf has width 2, so a larger width
        /// means children exist; without recursive, the method then returns false having changed
        /// nothing.
        /// </summary>
        bool ITree<int, string>.Delete(int item, bool recursive)
        {
            using(DbSession context = this.CreateDbContext())
            using(IDbCommand command = context.CreateCommand())
            {
                command.CommandText = @"SELECT LFT, RGT FROM CATEGORIES WHERE CATEGORYID = @CATEGORY";
                ConnectionExtensions.AddParameter(command, @"@CATEGORY", DbType.Int32).Value = item;

                int lft;
                int rgt;
                using(IDataReader reader = command.ExecuteReader())
                {
                    int indexOfLFT = reader.GetOrdinal(@"LFT");
                    int indexOfRGT = reader.GetOrdinal(@"RGT");
                    // An unknown id throws before anything is deleted.
                    if(!reader.Read()) throw new ArgumentException(@"Bad category");

                    lft = reader.GetInt32(indexOfLFT);
                    rgt = reader.GetInt32(indexOfRGT);
                }

                int width = rgt - lft + 1;
                if(width > 2 && !recursive) return false; // If it has children and we are not deleting the children

                command.Parameters.Clear();
                // Every row whose LFT falls in lft..rgt is the item itself or one of its
                // descendants.
                command.CommandText = @"DELETE FROM CATEGORIES WHERE LFT BETWEEN @MIN AND @MAX";
                ConnectionExtensions.AddParameter(command, @"@MIN", DbType.Int32).Value = lft;
                ConnectionExtensions.AddParameter(command, @"@MAX", DbType.Int32).Value = rgt;
                command.ExecuteNonQuery();

                command.Parameters.Clear();
                ConnectionExtensions.AddParameter(command, @"@RGT", DbType.Int32).Value = rgt;
                ConnectionExtensions.AddParameter(command, @"@WIDTH", DbType.Int32).Value = width;
                // Take a root at 1..10 with a child at 2..5 (width 4) and a sibling at 6..9, and
                // delete the child. The root's RGT goes from 10 to 6 and the sibling moves to
                // 2..5. Ancestors keep their LFT, since only LFT values above rgt shift.
                command.CommandText = @"UPDATE CATEGORIES SET RGT = RGT - @WIDTH WHERE RGT >= @RGT";
                command.ExecuteNonQuery();
                
                command.CommandText = @"UPDATE CATEGORIES SET LFT = LFT - @WIDTH WHERE LFT > @RGT";
                command.ExecuteNonQuery();

                context.Commit();
                return true;
            }
        }

        /// <summary>
        /// Unassigned returns null without a query, and an unknown id also gives null.
        /// </summary>
        string ITree<int, string>.LoadItem(int item)
        {
            if(item == CategoryService.Unassigned) return null;

            using(DbSession context = this.CreateDbContext())
            using(IDbCommand command = context.CreateCommand())
            {
                command.CommandText = @"SELECT NAMN FROM CATEGORIES WHERE CATEGORYID = @CATEGORY";
                ConnectionExtensions.AddParameter(command, @"@CATEGORY", DbType.Int32).Value = item;

                using(IDataReader reader = command.ExecuteReader())
                {
                    int indexOfName = reader.GetOrdinal(@"NAMN");
                    if(!reader.Read()) return null;
                    return reader.GetString(indexOfName);
                }
            }
        }

        /// <summary>
        /// Builds nodes from rows read in LFT order, so each parent arrives before its descendants.
        /// Only top-level nodes are returned; all others hang below them through AddChild.
        /// </summary>
        ITreeNode<int, string>[] ITree<int, string>.LoadTree()
        {
            using(DbSession context = this.CreateDbContext())
            using(IDbCommand command = context.CreateCommand())
            {
                command.CommandText = @"SELECT CATEGORYID, NAMN, LFT, RGT FROM CATEGORIES ORDER BY LFT ASC";

                using(IDataReader reader = command.ExecuteReader())
                {
                    int indexOfCategoryID = reader.GetOrdinal(@"CATEGORYID");
                    int indexOfName = reader.GetOrdinal(@"NAMN");
                    int indexOfRGT = reader.GetOrdinal(@"RGT");
                    int indexOfLFT = reader.GetOrdinal(@"LFT");
                    // The RGT of each open ancestor: their count is the row's depth.
                    Stack<int> ancestorRights = new Stack<int>();

                    // Returned list that is populated with root
                    List<ITreeNode<int, string>> roots = new List<ITreeNode<int, string>>();

                    Stack<CategoryNode> stack = new Stack<CategoryNode>();

                    // Example rows: A 1..6, B 2..3, C 4..5. A has no open ancestors, so its depth
                    // is 0 and it becomes a root. B still sees A's 6 open, so its depth is 1 and
                    // it becomes A's child. C pops B's 3 because 3 < 4, so its depth is 1 again.
                    // The node stack then drops B, and C becomes A's second child.
                    while(reader.Read())
                    {
                        KeyValuePair<int, string> category = new KeyValuePair<int, string>(reader.GetInt32(indexOfCategoryID), reader.GetString(indexOfName));

                        // The depth is compared here with the stack depth: 0 starts a new root,
                        // and any other value pops the stack until at most that many nodes remain.
                        int lft = reader.GetInt32(indexOfLFT);
                        while(ancestorRights.Count > 0 && ancestorRights.Peek() < lft) ancestorRights.Pop();
                        int rgt = ancestorRights.Count;
                        ancestorRights.Push(reader.GetInt32(indexOfRGT));

                        // When rgt is zero we have a root
                        if(rgt == 0)
                        {
                            // Clearing drops the nodes of the previous root, so no later row can
                            // attach to them.
                            stack.Clear();
                            CategoryNode root = new CategoryNode(null, category);
                            roots.Add(root);
                            // Any subsequent call will be a child of this category
                            stack.Push(root);
                            continue;
                        }

                        // Any subsequent call will have found it's direct parent while walking the tree
                        while(stack.Count > rgt)
                        {
                            // Reset to parent
                            stack.Pop();
                        }

                        // Set as child for current parent
                        CategoryNode current = stack.Peek();
                        // After the pops, the top of the stack is this row's parent.
                        CategoryNode child = new CategoryNode(current, category);
                        current.AddChild(child);
                        // Push this up in case it has children
                        stack.Push(child);
                    }

                    return roots.ToArray();
                }
            }
        }
    }
}
