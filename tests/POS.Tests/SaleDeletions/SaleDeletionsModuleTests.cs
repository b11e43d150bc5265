/*
 * Exercises a sale-deletions module through a module host that is given a temporary CSV path and
 * told who the current user is, then checks the lines it appends when ticket items are cut or
 * deleted. Each test publishes quantity-update or deletion events and polls the file until the
 * expected number of lines exist. The lines are split on ';' and sorted by item name, since the
 * appends run off the publishing thread and their order is not fixed. Dispose removes the file
 * after each test.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using CyroRex.Math;
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS.Infrastructure.Events;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.SaleDeletionsModule;
using POS.Tests.Infrastructure;
using Xunit;

namespace POS.Tests.SaleDeletions
{
    public sealed class SaleDeletionsModuleTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance gives each test its own file, so no test reads another test's
        /// lines.
        /// </summary>
        private readonly string filePath = Path.Combine(Path.GetTempPath(), "sale-deletions-" + Guid.NewGuid().ToString("N") + ".csv");
        private readonly PosModuleHost host = new PosModuleHost();

        public SaleDeletionsModuleTests()
        {
            // The module is activated and given its output path before any event is published, so
            // no event is missed.
            host.Initialize<SaleDeletionsModule>(("Active", "true"), ("FilePath", filePath));

            var profile = new UserProfileContext { UserName = "evak", Name = "Eva K." };
            // The second column of every expected line is this profile's Name, not its UserName,
            // so the module takes the display name from this principal.
            host.EventAggregator.GetEvent<PrincipalChangedEvent>().Publish(new Principal(new Identity(profile, "Credentials")));
        }

        public void Dispose()
        {
            File.Delete(filePath);
        }

        private static TicketItem NewItem(string pluName, decimal quantity, uint? id = null)
        {
            // Id is left null by default because the tests treat an item with an Id as saved, and
            // cuts of saved items are expected to write nothing.
            return new TicketItem(new TicketItemPlu { Name = pluName }) { Id = id, Quantity = new Quantity(quantity, "ks") };
        }

        private void CutQuantity(TicketItem item, decimal delta)
        {
            // The quantity carries the change, not the new total: -1 means one unit was removed.
            host.EventAggregator.GetEvent<TicketItemQuantityUpdatedEvent>().Publish(new TicketItemQuantityUpdatedEventArgs(item, new Quantity(delta, "ks")));
        }

        /// <summary>
        /// The lines are appended off the publisher's thread, each on its own. The file is read
        /// sharing write access, so an append is never refused while it is read; a read that
        /// still fails is tried again.
        /// </summary>
        private string[][] WaitForLines(int count)
        {
            // This polls at most 600 times 50 ms, about 30 seconds, then returns whatever is
            // present, so a missing line fails an assertion instead of hanging.
            for (var i = 0; i < 600 && ReadLines().Length < count; i++)
                Thread.Sleep(50);

            // The extra pause gives a surplus line time to appear, so the count assertions also
            // catch lines that should not have been written.
            Thread.Sleep(100);
            // The third field is the item name, so Cola sorts before Tea; an escaped name such as
            // Cola\;Zero still splits into two fields here.
            return ReadLines().Select(l => l.Split(';')).OrderBy(f => f[2]).ToArray();
        }

        private string[] ReadLines()
        {
            for (var i = 0; ; i++)
            {
                try
                {
                    if (!File.Exists(filePath))
                        return new string[0];
                    using (var reader = new StreamReader(new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                        return reader.ReadToEnd().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                }
                catch (IOException) when (i < 100)
                {
                    Thread.Sleep(10);
                }
            }
        }

        [Fact]
        public void CutAndDeletionOfUnsavedItemsAreWritten()
        {
            CutQuantity(NewItem("Cola", 3), -1);
            // A deleted item of quantity 2 is expected as the negated whole quantity, -2.
            host.EventAggregator.GetEvent<TicketItemDeletedEvent>().Publish(new TicketItemDeletedEventArgs(NewItem("Tea", 2), new Ticket()));

            var lines = WaitForLines(2);

            Assert.Equal(2, lines.Length);
            Assert.Equal(new[] { "Eva K.", "Cola", new Quantity(-1, "ks").ToString() }, lines[0].Skip(1));
            Assert.Equal(new[] { "Eva K.", "Tea", new Quantity(-2, "ks").ToString() }, lines[1].Skip(1));
            Assert.Matches(@"^\d{2}\.\d{2}\.\d{4} \d{2}:\d{2}:\d{2}$", lines[0][0]);
        }

        [Fact]
        public void OnlyCutsOfUnsavedItemsAreWrittenAndSeparatorsInNamesAreEscaped()
        {
            // Only the third cut qualifies: the first item has Id 7 and the second raises the
            // quantity by 1.
            CutQuantity(NewItem("Saved", 3, id: 7), -1);
            CutQuantity(NewItem("Added", 3), 1);
            CutQuantity(NewItem("Cola;Zero", 3), -1);

            var lines = WaitForLines(1);

            Assert.Single(lines);
            // The fields are joined again because splitting on ';' broke the escaped name apart.
            Assert.Equal(@"Eva K.;Cola\;Zero;" + new Quantity(-1, "ks"), string.Join(";", lines[0].Skip(1)));
        }
    }
}
