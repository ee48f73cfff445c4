/*
 * Shared test fixture: each test class that uses it gets one instance, which creates a unique temp
 * folder, hands out fresh database paths inside it, and deletes the folder on dispose. The static
 * helpers build cards and categories and wait for query events. Parallel test runs are turned off
 * for the assembly because every test hooks events on the same WSSystem.GetSystem() object, and
 * another test's events would otherwise be counted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

using WSBKernel;
using WSBSystem;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WSAListView.Tests
{
    // A temporary folder for the tests' project databases, and the cards they use.
    public class TestCards : IDisposable
    {
        private string m_Folder = Path.Combine(Path.GetTempPath(), "WSAListViewTests_" + Guid.NewGuid().ToString());

        public TestCards()
        {
            Directory.CreateDirectory(m_Folder);
        }

        public string NewDBID()
        {
            // A new Guid per call keeps each test's database apart from every other test's.
            return Path.Combine(m_Folder, Guid.NewGuid().ToString() + ".db");
        }

        public void Dispose()
        {
            Directory.Delete(m_Folder, true);
        }

        public static WSCard NewCard(WCFieldID id, string value)
        {
            WSCard card = new WSCard();
            card.Fields[id] = new WSField(value);
            return card;
        }

        public static CateItem NewCategory(string id)
        {
            CateItem cate = new CateItem();
            cate.ID = id;
            cate.Name = id;
            return cate;
        }

        // runs start and gathers the OnGetCard events it raises until expected have arrived
        public static List<GetCardEventArgs> GetCards(Action start, int expected)
        {
            List<GetCardEventArgs> found = new List<GetCardEventArgs>();
            WSEvent.EventGetCard handler = delegate(object sender, GetCardEventArgs e)
            {
                // The list is locked because events may be raised on another thread while the
                // caller is polling.
                lock (found)
                {
                    found.Add(e);
                }
            };
            // The handler is subscribed before start runs so that events raised during the call
            // are not missed.
            WSSystem.GetSystem().GetEvent().OnGetCard += handler;
            start();
            // Waits at most ten seconds and then returns whatever has arrived. With an expected
            // count of zero or less, the loop is skipped entirely.
            DateTime deadline = DateTime.Now.AddSeconds(10);
            while (found.Count < expected && DateTime.Now < deadline)
            {
                Thread.Sleep(10);
            }
            // Unsubscribing keeps later events from being added to this list.
            WSSystem.GetSystem().GetEvent().OnGetCard -= handler;
            return found;
        }
    }
}
