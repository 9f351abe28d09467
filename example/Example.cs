// Example: the client generated from shop.wadl, built with the client library, against the
// stand-in REST service (stubs/RestServiceStub). Its endpoint comes from the generated App.config.
namespace Shop
{
    using System;
    using System.Linq;

    public static class Example
    {
        public static void Main()
        {
            var client = new OrderClient();
            client.AddItem(new Order { Product = "Tea", Quantity = 2 });
            client.AddItem(new Order { Product = "Cake", Quantity = 1 });
            Print(client);

            string id = client.GetItems().Keys.First();
            client.UpdateItem(id, new Order { Product = "Tea", Quantity = 3 });
            Order order = client.GetItem(id);
            Console.WriteLine("got " + id + ": " + order.Product + " x " + order.Quantity);

            client.DeleteItem(id);
            Print(client);
        }

        private static void Print(OrderClient client)
        {
            Console.WriteLine("orders:");
            foreach (var entry in client.GetItems())
            {
                Console.WriteLine("  " + entry.Key + ": " + entry.Value.Product + " x " + entry.Value.Quantity);
            }
        }
    }
}
