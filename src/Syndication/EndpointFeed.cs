/*
 * A feed of endpoint entries whose title is set from the resource string EndPointTitle on
 * construction.
 */
using System.Xml.Serialization;

using Sage.Common.Metadata;
using Sage.Common.Metadata.Model;
using Sage.Common.Syndication.Services;
using Sage.Common.Syndication.Properties;

namespace Sage.Common.Syndication
{
   public class EndPointFeed : Feed<EndPointEntry>
   {
      public EndPointFeed() : base()
      {
         Title = Resources.EndPointTitle;
      }
   }
}
