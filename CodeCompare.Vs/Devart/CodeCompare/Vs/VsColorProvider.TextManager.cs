/*
 * Finds the connection point through which the color provider can subscribe to the Visual Studio
 * text manager's events, using the COM connection point container that the text manager service
 * exposes.
 */
using System;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

namespace Devart.CodeCompare.Vs
{
    public partial class VsColorProvider
    {
        /// <summary>The text manager's connection point for its events; null without a text manager.</summary>
        private IConnectionPoint GetTextManagerEventsConnection()
        {
            // The "as" cast gives null both when the service is missing and when it is not a
            // connection point container, and either case returns null.
            IConnectionPointContainer container = _serviceProvider.GetService(typeof(SVsTextManager)) as IConnectionPointContainer;
            if (container == null)
                return null;
            // FindConnectionPoint looks the point up by interface GUID, so the GUID is taken from
            // the events interface's COM type.
            Guid eventsGuid = typeof(IVsTextManagerEvents).GUID;
            IConnectionPoint connection;
            container.FindConnectionPoint(ref eventsGuid, out connection);
            return connection;
        }
    }
}
