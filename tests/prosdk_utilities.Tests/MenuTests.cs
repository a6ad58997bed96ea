/*
 * Checks which context-menu items an opened solution offers for each project and for the whole
 * solution, by project kind and by whether ArcGIS Pro is registered.
 */
using System.Linq;
using Xunit;

namespace Esri.prosdk_utilities.Tests {
    public class MenuTests : TestEnvironment {
        [Fact]
        public void EachItemIsShownOnlyWhereItApplies() {
            RegisterInstalls();
            var host = OpenSolution(CopySolution("ProAddIn", "Library"));

            // Assert.Equal compares the sequences in order, so the item order is tested too.
            Assert.Equal(new[] { "Fix ArcGIS Pro References", "Add ArcGIS Pro DAML IDs" }, host.ContextMenu("ProAddIn").Select(item => item.Text));
            Assert.Empty(host.ContextMenu("Library"));
            // ContextMenu(null) offers only the references item while an add-in project is
            // present, and nothing for a library-only solution.
            Assert.Equal(new[] { "Fix ArcGIS Pro References" }, host.ContextMenu(null).Select(item => item.Text));
            Assert.Empty(OpenSolution(CopySolution("Library")).ContextMenu(null));
        }

        [Fact]
        public void WithoutArcGISProEveryMenuIsEmpty() {
            // RegisterInstalls is never called here, so even the add-in project gets no items.
            var host = OpenSolution(CopySolution("ProAddIn"));

            Assert.Empty(host.ContextMenu("ProAddIn"));
            Assert.Empty(host.ContextMenu(null));
        }
    }
}
