using System;
using Devart.CodeCompare;
using Devart.CodeCompare.Vs;
using Devart.Common.IoC;
using Microsoft.VisualStudio.OLE.Interop;
using Xunit;

public class VsCommandRoutingTests
{
    [Fact]
    public void CommonCommandReachesItsActionThroughTheActionService()
    {
        // The package registers Go Pro (0x125) in its action service; the Difference Explorer
        // (0x111) is left out here, so the root command service answers that it is not supported.
        var actions = new ActionService(new IocServiceProvider());
        actions.RegisterAction(typeof(GoProAction), new GoProAction());
        var commands = new VsCommonCommandSerivce(null);
        Guid commandSet = GuidList.GuidCodeCompareCmdSet;
        var status = new[] { new OLECMD { cmdID = 0x125 } };

        Assert.Equal(0, commands.QueryStatus(actions, ref commandSet, 1, status, IntPtr.Zero));
        Assert.Equal((uint)(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED), status[0].cmdf);

        status[0].cmdID = 0x111;
        Assert.Equal((int)Constants.OLECMDERR_E_NOTSUPPORTED, commands.QueryStatus(actions, ref commandSet, 1, status, IntPtr.Zero));
    }
}
