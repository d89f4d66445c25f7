/*
 * Writes a state file by hand, loads it, changes only the selection and saves. A second instance
 * then reads the file back. The element and its Width property were not touched, so the reload
 * shows whether Save writes them out again. The finally block deletes the temporary file even when
 * an assertion fails.
 */
using System;
using System.IO;
using System.Linq;
using NorbeTo;
using Xunit;

namespace NorbeTo.Tests
{
    /// <summary>
    /// The project manager keeps its tree selection ("selectionstatus", the key TrySelectItem
    /// parses) and element values in a state file between sessions.
    /// </summary>
    public class ProjectManagerStateTests
    {
        [Fact]
        public void SelectionAndElementValuesSurviveSaveAndReload()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            try
            {
                File.WriteAllText(file, "<state selectionstatus=\"OnActivity#a1@p1\"><element uid=\"col0\"><property name=\"Width\" value=\"120\" /></element></state>");
                var persistency = new ElementStatePersistency(file);
                Assert.Equal("OnActivity#a1@p1", persistency.state.SelectionStatus);
                Assert.Equal("col0", persistency.state.Elements.Single().UId);

                persistency.state.SelectionStatus = "OnUsers";
                persistency.Save();

                // A new instance reads the file again, so the assertions see what Save wrote
                // rather than the state held in memory.
                var reloaded = new ElementStatePersistency(file);
                Assert.Equal("OnUsers", reloaded.state.SelectionStatus);
                var property = reloaded.state.Elements.Single().Properties.Single();
                Assert.Equal("Width", property.Name);
                Assert.Equal("120", property.Value);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
