/*
 * Checks the client library's RestClientBase and RestStarterClientBase through small hand-written
 * subclasses, against a RestService that xUnit starts once for the class through IClassFixture and
 * stops after the last test. Each test works under its own path of the fixed address, so items
 * stored by one test do not show up in another's listings. The last test runs its own HttpListener
 * on another port to serve one reply with a status the client is expected to reject.
 */
namespace Obmero.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Linq;
    using System.Net;
    using System.Threading.Tasks;
    using System.Xml.Serialization;

    using Obmero.Soa.Restclient.Client;
    using Xunit;

    public class Order
    {
        public string Product { get; set; }

        public int Quantity { get; set; }
    }

    public class Part
    {
        public string Name { get; set; }

        /// <summary>
        /// Array items are written as Part elements directly inside their Part, with no wrapper,
        /// matching the nested XML stored below.
        /// </summary>
        [XmlElement("Part")]
        public Part[] Parts { get; set; }
    }

    public class OrderClient : RestClientBase<Order>
    {
        public OrderClient(string serviceName) : base(serviceName) { }

        public OrderClient(Uri baseUri) : base(baseUri) { }

        public IDictionary<string, Order> GetItems() => this.OnGetItems();

        public Order GetItem(string id) => this.OnGetItem(id);

        public Order AddItem(Order item) => this.OnAddItem(item);

        public Order UpdateItem(string id, Order item) => this.OnUpdateItem(id, item);

        public void DeleteItem(string id) => this.OnDeleteItem(id);
    }

    public class StarterClient<T> : RestStarterClientBase<T> where T : class, new()
    {
        public StarterClient(Uri baseUri) : base(baseUri) { }

        public IDictionary<string, T> GetItems() => this.OnGetItems();

        public T GetItem(string id) => this.OnGetItem(id);
    }

    public sealed class StubService : IDisposable
    {
        /// <summary>
        /// This port and 47811 below must be free on the test machine.
        /// </summary>
        public const string Address = "http://localhost:47810/";

        private readonly RestServiceStub.RestService service = new RestServiceStub.RestService(Address);

        public StubService()
        {
            // Starting in the constructor means the listener runs before the first test of the
            // class.
            this.service.Start();
        }

        public void Dispose()
        {
            this.service.Stop();
        }
    }

    public class ClientTests : IClassFixture<StubService>
    {
        [Fact]
        public void EndpointIsTakenByNameFromConfig()
        {
            // Construction itself throws for these names, before any request is made.
            Assert.Throws<ConfigurationErrorsException>(() => new OrderClient("Missing"));
            Assert.Throws<ConfigurationErrorsException>(() => new OrderClient("Twice"));

            var client = new OrderClient("Orders");
            client.AddItem(new Order { Product = "Tea", Quantity = 1 });
            Assert.Contains(client.GetItems().Values, order => order.Product == "Tea");
        }

        [Fact]
        public void AddsListsGetsUpdatesAndDeletesItems()
        {
            // A path of its own keeps the listing to the items this test adds.
            var client = new OrderClient(new Uri(StubService.Address + "crud"));
            Assert.Equal("Cake", client.AddItem(new Order { Product = "Cake", Quantity = 2 }).Product);
            client.AddItem(new Order { Product = "Pie", Quantity = 3 });

            IDictionary<string, Order> items = client.GetItems();
            // Sorted because the tests do not rely on the order GetItems returns.
            Assert.Equal(new[] { "Cake", "Pie" }, items.Values.Select(order => order.Product).OrderBy(product => product));
            string id = items.Single(item => item.Value.Product == "Cake").Key;
            Assert.Equal(2, client.GetItem(id).Quantity);

            client.UpdateItem(id, new Order { Product = "Cake", Quantity = 5 });
            Assert.Equal(5, client.GetItem(id).Quantity);

            client.DeleteItem(id);
            Assert.Single(client.GetItems());
            // After the delete the service answers 404, which reaches the caller as a
            // WebException.
            Assert.Throws<WebException>(() => client.GetItem(id));

            // Several deletes in a row: each reply must be closed, or the connections run out.
            client.AddItem(new Order { Product = "Bun" });
            client.AddItem(new Order { Product = "Jam" });
            foreach (string key in client.GetItems().Keys)
            {
                client.DeleteItem(key);
            }

            Assert.Empty(client.GetItems());
        }

        [Fact]
        public void StarterClientReadsItemInfosWithIdsFromTheEditLink()
        {
            // Items stored through the plain path are read back through the "starter/" prefix over
            // the same store, so both clients must report the same id.
            var client = new OrderClient(new Uri(StubService.Address + "starter-items"));
            client.AddItem(new Order { Product = "Bun", Quantity = 4 });
            string id = client.GetItems().Keys.Single();

            var starter = new StarterClient<Order>(new Uri(StubService.Address + "starter/starter-items"));
            Assert.Equal(id, starter.GetItems().Keys.Single());
            Assert.Equal(4, starter.GetItem(id).Quantity);

            // Stored under the fixed id "car" with two levels of nested parts, which the starter
            // client must map back into Part arrays.
            new WebClient().UploadString(StubService.Address + "parts/car", "PUT", "<Part><Name>Car</Name><Part><Name>Wheel</Name><Part><Name>Bolt</Name></Part></Part></Part>");
            Part car = new StarterClient<Part>(new Uri(StubService.Address + "starter/parts")).GetItem("car");
            Assert.Equal("Bolt", car.Parts.Single().Parts.Single().Name);
        }

        [Fact]
        public void UnexpectedStatusThrowsRestclientException()
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:47811/");
            listener.Start();
            // The background task serves exactly one request and then ends.
            Task.Run(() =>
            {
                HttpListenerContext context = listener.GetContext();
                context.Response.StatusCode = 204;
                context.Response.Close();
            });

            var ex = Assert.Throws<RestclientException>(() => new OrderClient(new Uri("http://localhost:47811/orders")).DeleteItem("1"));
            // The exception carries the status that was answered, here 204.
            Assert.Equal(HttpStatusCode.NoContent, ex.StatusCode);
            listener.Close();
        }
    }
}
