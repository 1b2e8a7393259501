/*
 * Runs two independent demonstrations. The first parses a rule against an Order's properties and
 * prints the rule with its evaluated result. The second serializes a two-entry feed to a memory
 * stream and prints it as text.
 */
using System;
using System.IO;
using Sage.Common.Expressions;
using Sage.Common.Syndication;

namespace Example
{
	public class Order
	{
		public string Customer { get; set; }
		public int Quantity { get; set; }
		public double Price { get; set; }
	}

	public static class Program
	{
		public static void Main()
		{
			// Expressions: parse a rule, check it against an object's properties and evaluate it.
			{
				Order order = new Order { Customer = "Ann", Quantity = 3, Price = 2.5 };
				IExpressionEnvironment env = new InstanceExpressionEnvironment(order);
				// With the order above, Quantity * Price is 3 * 2.5 = 7.5, which is greater than
				// 5.
				IExpression expression = ExpressionLibrary.Parse("Quantity * Price > 5 ? 'large' : 'small'", env);
				Console.WriteLine(expression + " => " + expression.Evaluate(env));
			}

			// Syndication: write a feed of two entries as an Atom document.
			{
				Feed<FeedEntry> feed = new Feed<FeedEntry>();
				feed.Id = "http://example.com/orders";
				feed.Title = "Orders";
				feed.Entries.Add(new FeedEntry("http://example.com/orders/1", "Order 1", new TextContents("3 pens for Ann")));
				feed.Entries.Add(new FeedEntry("http://example.com/orders/2", "Order 2", new TextContents("5 pads for Bob")));
				MemoryStream stream = new MemoryStream();
				new FeedSerializer().SaveToStream(feed, stream);
				// Writing leaves the position at the end of the stream, so without this rewind
				// ReadToEnd would return an empty string.
				stream.Position = 0;
				Console.WriteLine(new StreamReader(stream).ReadToEnd());
			}
		}
	}
}
