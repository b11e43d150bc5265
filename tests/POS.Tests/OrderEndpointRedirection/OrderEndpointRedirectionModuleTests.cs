/*
 * Checks that the active redirection module rewrites a selected PLU's order endpoint names, using
 * redirections from the settings list, when a PluSelectedEvent is published. An inactive module
 * leaves the names untouched.
 */
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS.Infrastructure.Events;
using CyroRex.Portos.POS.Modules.OrderEndpointRedirectionModule;
using POS.Tests.Infrastructure;
using Xunit;

namespace POS.Tests.OrderEndpointRedirection
{
    public class OrderEndpointRedirectionModuleTests
    {
        /// <summary>
        /// Both redirections share the origin Bar, sending it to Kitchen and to Terrace.
        /// </summary>
        private static PosModuleHost StartModule(string active)
        {
            var host = new PosModuleHost();
            host.Initialize<OrderEndpointRedirectionModule>(
                ("Active", active),
                ("Redirections:0:EndpointNameOrigin", "Bar"),
                ("Redirections:0:EndpointNameDestination", "Kitchen"),
                ("Redirections:1:EndpointNameOrigin", "Bar"),
                ("Redirections:1:EndpointNameDestination", "Terrace"));
            return host;
        }

        private static Plu SelectPlu(PosModuleHost host, params string[] orderEndpointNames)
        {
            var plu = new Plu { Name = "Cola", OrderEndpointNames = new OrderEndpointNames(orderEndpointNames) };
            // The module changes the published PLU in place, so the caller reads the result from
            // the same object.
            host.EventAggregator.GetEvent<PluSelectedEvent>().Publish(new PluSelectedEventArgs(plu, null));
            return plu;
        }

        [Fact]
        public void SelectedPluIsSentToTheRedirectedEndpoints()
        {
            // Bar becomes Kitchen and Terrace, Grill stays, and the original Kitchen is dropped as
            // a second copy.
            var plu = SelectPlu(StartModule("true"), "Bar", "Grill", "Kitchen");

            // Each origin gives way to all its destinations, other names stay, doubles go.
            Assert.Equal(new[] { "Kitchen", "Terrace", "Grill" }, plu.OrderEndpointNames);
        }

        [Fact]
        public void InactiveModuleLeavesTheEndpointsAlone()
        {
            // With Active false, the same redirections do not apply.
            var plu = SelectPlu(StartModule("false"), "Bar");

            Assert.Equal(new[] { "Bar" }, plu.OrderEndpointNames);
        }
    }
}
