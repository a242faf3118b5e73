/*
 * Checks that loading the modules brings in the core, share and MB modules, and that each of the
 * three controllers is attached only to its own view.
 */
using System;
using System.Linq;
using DevExpress.ExpressApp;
using pellavel.Module.pub;
using Xunit;

namespace pellavel.Module.Tests
{
    public class ModuleSetupTests
    {
        [Fact]
        public void SetupLoadsRequiredModulesAndEachControllerOnlyOnItsView()
        {
            XafApplication app = Host.Start();
            Assert.Same(app, ZpmainRemoteClient.ZPApplication);
            Assert.Contains(app.Modules, m => m is pellavelCoreModule);
            Assert.Contains(app.Modules, m => m is zperpshareModule);
            Assert.Contains(app.Modules, m => m is zperpaudMBModule);

            Type[] controllers = { typeof(ZPAUDCheckCode_LVVC), typeof(ZPPUBParaUser_SelDVVC), typeof(ZPPUBXMZYssjd_GZDGVC) };
            View[] views =
            {
                app.CreateListView("ZPAUDCheckCode_ListView", new CollectionSource(app.CreateObjectSpace(), typeof(ZPAUDCheckCode)), true),
                app.CreateDetailView(app.CreateObjectSpace(), Host.Create<ZPPUBParaOther>()),
                app.CreateListView("ZPPUBXMZYssjd_allZPPUBAUDGZDGs_ListView", new CollectionSource(app.CreateObjectSpace(), typeof(ZPPUBAUDGZDG)), true),
                app.CreateListView("ZPPUBParaOther_ListView", new CollectionSource(app.CreateObjectSpace(), typeof(ZPPUBParaOther)), true),
                app.CreateDetailView(app.CreateObjectSpace(), Host.Create<ZPAUDCheckCode>()),
            };
            for (int v = 0; v < views.Length; v++)
            {
                Frame frame = Host.Show(views[v]);
                // The first three views must carry exactly their own controller and nothing else.
                // The last two, a ZPPUBParaOther list view and a ZPAUDCheckCode detail view, must
                // carry none, so neither the object type alone nor the view kind is enough to
                // attach a controller.
                Assert.Equal(v < 3 ? new[] { controllers[v] } : new Type[0], frame.Controllers.Select(c => c.GetType()).ToArray());
            }
        }
    }
}
