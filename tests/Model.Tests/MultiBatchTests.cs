using System;
using System.IO;
using System.Linq;
using DraneTia;
using IPSxCore;
using IPSxCore.Expression;
using SydaDor;
using Xunit;

namespace Model.Tests
{
    /// <summary>
    /// A capture that makes several batches in one pass: separator pages that start a batch and
    /// a document (issues 36 and 37).
    /// </summary>
    public class MultiBatchTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "ipsx-batches-" + Guid.NewGuid().ToString("N"));

        public MultiBatchTests()
        {
            WpfStandins.Start();
            Core.Context = null;
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            ManagedProjectServiceFacade.CloseProject();
            Project.Current = null;
            Core.Context = null;
            try { Directory.Delete(dir, true); } catch { }
        }

        /// <summary>A batch type started by the pages that match the condition.</summary>
        static void Box(Project project, string condition)
        {
            Project.Current = project;
            var box = (BatchDefinition)IPSxDesigner.DesignerHelper.Add(project.Batches);
            box.DisplayName = "Box";
            box.Condition = new BooleanExpression(condition);
        }

        [Fact]
        public void EachBatchNamesItsDocumentsAfresh()
        {
            // Pages 1 and 5 start a batch and an invoice, pages 3 and 7 an invoice.
            var project = PluginSettingsTests.NewProject(dir, 8);
            var invoice = PluginSettingsTests.Invoice(project);
            var counter = (SetCounterSettings)invoice.Operations.AddPlugin("SetCounter");
            counter.VariableName = "DocNo";
            counter.Reset = 2;
            counter.Condition = new BooleanExpression(PluginSettingsTests.Separator);
            var naming = (UpdateSettings)invoice.Operations.AddPlugin("Update");
            naming.Action = UpdateAction.DocumentNaming;
            naming.Expression = new StringExpression("\"Invoice-\" + DocNo");
            Box(project, "Image.Index % 4 == 1");

            var batches = PluginSettingsTests.Capture(project);
            Assert.Equal("Invoice-1:2 Invoice-2:2, Invoice-1:2 Invoice-2:2",
                string.Join(", ", batches.Select(b => string.Join(" ", b.Children.Select(d => d.Name + ":" + d.Children.Count)))));
        }

        [Fact]
        public void WorkerChecksInEveryBatchOfAPass()
        {
            // Four images, pages 1 and 3 start a batch and an invoice.
            var managed = WorkerTests.Publish(dir, "Batches", project =>
            {
                File.Copy(Path.Combine(dir, "in", "page0.png"), Path.Combine(dir, "in", "page3.png"));
                PluginSettingsTests.Invoice(project);
                Box(project, "Image.Index % 2 == 1");
            });
            WorkerTests.GiveToService(managed);
            WorkerTests.CapturePass(managed);

            // Each batch checked in with its own two images, unlocked, at Capture Completed.
            var repository = Path.Combine(ProjectManager.LocalRepositoryPath, "Batches", managed.Id.ToString());
            Assert.Equal("Capture Completed False 2, Capture Completed False 2", string.Join(", ", ManagedProjectServiceFacade.LocalService.GetBatchSnapshots(managed.Id)
                .Select(b => b.ActivityName + " " + b.Status + " " + b.Locked + " " + Directory.GetFiles(Path.Combine(repository, b.Id.ToString()), "*.png", SearchOption.AllDirectories).Length)));
        }
    }
}
