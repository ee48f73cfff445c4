/*
 * Stores cards in a SQLite file: a Card row per card, with its fields and categories in side
 * tables keyed by CardID, and settings as name-value rows. Every call opens its own connection and
 * closes it before returning. QueryCard reads all three card tables on a worker thread, rebuilds
 * the cards, filters them by category in memory and reports each through the system event. The
 * semaphore orders inserts against the start of queries.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Microsoft.Data.Sqlite;

using WSBKernel;
using WSBSystem;

namespace WCSQLDB
{
    public enum SQLCommandState
    {
        Append,
        Insert
    }

    // The project's card database: one SQLite file a project, its DBID naming the file.
    public class WCCardDB
    {
        // A query holds it from its start until it has read its cards, so that it does not also find cards inserted after it started.
        private SemaphoreSlim m_Busy = new SemaphoreSlim(1, 1);

        private SqliteConnection Open(string dbID)
        {
            // With pooling off, disposing the connection closes the file instead of returning it
            // to a pool.
            SqliteConnection conn = new SqliteConnection("Data Source=" + dbID + ";Pooling=False");
            conn.Open();
            return conn;
        }

        private SqliteCommand CreateCommand(SqliteConnection conn, string sql, params object[] values)
        {
            SqliteCommand cmd = conn.CreateCommand();
            cmd.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
            {
                // Values bind by position to $0, $1, ... in the SQL text; CardID is passed as long
                // so it binds and reads back as a signed 64-bit integer.
                cmd.Parameters.AddWithValue("$" + i, values[i]);
            }
            return cmd;
        }

        private int Execute(SqliteConnection conn, string sql, params object[] values)
        {
            using (SqliteCommand cmd = CreateCommand(conn, sql, values))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        public void OpenDB(string dbID)
        {
            using (SqliteConnection conn = Open(dbID))
            {
                // Each statement in the text runs in turn; IF NOT EXISTS lets this run on an
                // existing file without touching its data, and AUTOINCREMENT keeps deleted CardIDs
                // from being handed out again.
                Execute(conn, "CREATE TABLE IF NOT EXISTS Card (CardID INTEGER PRIMARY KEY AUTOINCREMENT, SideType INTEGER);" +
                    "CREATE TABLE IF NOT EXISTS CardField (CardID INTEGER, FieldID INTEGER, Value TEXT);" +
                    "CREATE TABLE IF NOT EXISTS CardCategory (CardID INTEGER, CateID TEXT, CateName TEXT);" +
                    "CREATE TABLE IF NOT EXISTS Setting (Name TEXT PRIMARY KEY, Value TEXT)");
            }
        }

        public void InsertCard(string dbID, List<WSCard> cards)
        {
            m_Busy.Wait();
            try
            {
                using (SqliteConnection conn = Open(dbID))
                {
                    // Each statement commits on its own, so an exception partway leaves the cards
                    // written before it in the file, and NotifyCardInserted is not raised.
                    foreach (WSCard card in cards)
                    {
                        // The INSERT returns no rows, so ExecuteScalar yields the SELECT's
                        // last_insert_rowid(), a boxed long that must be unboxed as long before
                        // the cast to ulong; the id is written back onto the caller's card.
                        using (SqliteCommand cmd = CreateCommand(conn, "INSERT INTO Card (SideType) VALUES ($0); SELECT last_insert_rowid()", (int)card.CardSideType))
                        {
                            card.CardID = (ulong)(long)cmd.ExecuteScalar();
                        }
                        foreach (KeyValuePair<WCFieldID, WSField> field in card.Fields)
                        {
                            Execute(conn, "INSERT INTO CardField VALUES ($0, $1, $2)", (long)card.CardID, (int)field.Key, field.Value.ToString());
                        }
                        // For a fresh id the delete inside WriteCategory finds nothing, so this
                        // only inserts the card's category rows.
                        WriteCategory(conn, card.CardID, card.Category);
                    }
                }
            }
            finally
            {
                m_Busy.Release();
            }
            WSSystem.GetSystem().GetEvent().NotifyCardInserted(this, cards);
        }

        // reads the category's cards on a worker thread and raises OnGetCard for each; a failed query raises it once with no card
        public void QueryCard(string dbID, CateItem category, Guid queryID)
        {
            // Taken on the caller's thread: a second query or an insert blocks its caller until
            // this query's worker has read its cards.
            m_Busy.Wait();
            Thread thread = new Thread(delegate()
            {
                List<WSCard> cards = new List<WSCard>();
                try
                {
                    cards = ReadCards(dbID, category);
                }
                catch (SqliteException)
                {
                    cards.Add(null);
                }
                finally
                {
                    // Released before any notification, so a handler that starts a new query or
                    // insert does not wait on this one. A category with no cards raises nothing.
                    m_Busy.Release();
                }
                foreach (WSCard card in cards)
                {
                    // Handlers run on this worker thread and get the query id, which lets them
                    // tell these cards from those of a later query.
                    WSSystem.GetSystem().GetEvent().NotifyGetCard(this, queryID, card, SQLCommandState.Append);
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        private List<WSCard> ReadCards(string dbID, CateItem category)
        {
            // Keyed by CardID, so the cards come out in ascending id order; with AUTOINCREMENT
            // that is the order they were inserted.
            SortedDictionary<ulong, WSCard> cards = new SortedDictionary<ulong, WSCard>();
            using (SqliteConnection conn = Open(dbID))
            {
                using (SqliteDataReader reader = CreateCommand(conn, "SELECT CardID, SideType FROM Card").ExecuteReader())
                {
                    while (reader.Read())
                    {
                        WSCard card = new WSCard();
                        card.CardID = (ulong)reader.GetInt64(0);
                        card.CardSideType = (CARD_SIDE_TYPE)reader.GetInt32(1);
                        cards[card.CardID] = card;
                    }
                }
                using (SqliteDataReader reader = CreateCommand(conn, "SELECT CardID, FieldID, Value FROM CardField").ExecuteReader())
                {
                    while (reader.Read())
                    {
                        cards[(ulong)reader.GetInt64(0)].Fields[(WCFieldID)reader.GetInt32(1)] = new WSField(reader.GetString(2));
                    }
                }
                using (SqliteDataReader reader = CreateCommand(conn, "SELECT CardID, CateID, CateName FROM CardCategory").ExecuteReader())
                {
                    while (reader.Read())
                    {
                        CateItem cate = new CateItem();
                        cate.ID = reader.GetString(1);
                        cate.Name = reader.GetString(2);
                        cards[(ulong)reader.GetInt64(0)].Category.Add(cate);
                    }
                }
            }
            List<WSCard> found = new List<WSCard>();
            foreach (WSCard card in cards.Values)
            {
                if (IsInCategory(card, category))
                    found.Add(card);
            }
            return found;
        }

        // the root holds every card outside the Recycle Bins; any other category the cards filed under it
        private bool IsInCategory(WSCard card, CateItem category)
        {
            // Example: querying a root, a card filed under an ordinary category and a Recycle Bin
            // gives false on reaching the bin, and a card with no category gives true; querying an
            // ordinary category, that uncategorised card gives false.
            bool bRoot = WCSpecCategory.IsRoot(category.ID);
            foreach (CateItem cate in card.Category)
            {
                if (bRoot && WCSpecCategory.IsRecycle(cate.ID))
                    return false;
                if (!bRoot && cate.ID == category.ID)
                    return true;
            }
            return bRoot;
        }

        public WSResult DeleteCard(string dbID, WSCard card)
        {
            using (SqliteConnection conn = Open(dbID))
            {
                Execute(conn, "DELETE FROM CardField WHERE CardID = $0; DELETE FROM CardCategory WHERE CardID = $0", (long)card.CardID);
                // Side rows go first; Success is true only when a Card row with that id existed
                // and was deleted.
                return new WSResult(Execute(conn, "DELETE FROM Card WHERE CardID = $0", (long)card.CardID) > 0);
            }
        }

        // into a Recycle Bin the card is in that bin only; into another category it is filed there too and leaves any bin
        public void MoveCard(string dbID, WSCard card, CateItem category)
        {
            // Example: a card in [A, Recycle] moved to B ends in [A, B]; moved to A it ends in
            // [A], since A is skipped before being added; moved to a Recycle Bin it ends in [that
            // bin].
            List<CateItem> categories = new List<CateItem>();
            if (!WCSpecCategory.IsRecycle(category.ID))
            {
                foreach (CateItem cate in card.Category)
                {
                    if (!WCSpecCategory.IsRecycle(cate.ID) && cate.ID != category.ID)
                        categories.Add(cate);
                }
            }
            categories.Add(category);
            using (SqliteConnection conn = Open(dbID))
            {
                WriteCategory(conn, card.CardID, categories);
            }
            card.Category = categories;
        }

        private void WriteCategory(SqliteConnection conn, ulong cardID, List<CateItem> categories)
        {
            // Replaces the card's whole category set: old rows go, then one row is written for
            // each entry.
            Execute(conn, "DELETE FROM CardCategory WHERE CardID = $0", (long)cardID);
            foreach (CateItem cate in categories)
            {
                Execute(conn, "INSERT INTO CardCategory VALUES ($0, $1, $2)", (long)cardID, cate.ID, cate.Name);
            }
        }

        // a named project setting, empty when it was never saved
        public string GetSetting(string dbID, string name)
        {
            using (SqliteConnection conn = Open(dbID))
            {
                using (SqliteCommand cmd = CreateCommand(conn, "SELECT Value FROM Setting WHERE Name = $0", name))
                {
                    object value = cmd.ExecuteScalar();
                    return value != null ? (string)value : "";
                }
            }
        }

        public void SaveSetting(string dbID, string name, string value)
        {
            using (SqliteConnection conn = Open(dbID))
            {
                // Name is the primary key, so saving an existing name replaces its value.
                Execute(conn, "INSERT OR REPLACE INTO Setting VALUES ($0, $1)", name, value);
            }
        }
    }
}
