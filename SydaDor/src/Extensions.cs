/*
 * Extension helpers over the core's settings hierarchy. GetAllOperations picks one operation list
 * and returns every operation in it up to and including the given one. The list comes from the
 * nearest page, document, batch or output ancestor, or from the current project when there is
 * none. The image and project helpers search upward through ancestors for the current image or the
 * owning project.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IPSxCore;

namespace SydaDor
{
    public static class ISettingsExtensions
    {
        public static IEnumerable<Settings> GetAllOperations(this Settings child)
        {
            var list = new List<Settings>();
            var project = Project.Current;
            // Only settings held directly in a SettingsCollection yield anything; for any other
            // parent the returned list is empty.
            if (child.Parent is SettingsCollection)
            {
                var operations = project.Operations;
                var page = child.FindAncestorOfType<PageDefinition>();
                var document = child.FindAncestorOfType<DocumentDefinition>();
                var batch = child.FindAncestorOfType<BatchDefinition>();
                var output = child.FindAncestorOfType<OutputType>();
                // Page wins over document, document over batch, batch over output, whatever their
                // nesting; the project's list stays the fallback when no ancestor is found.
                if (page != null)
                    operations = page.Operations;
                else if (document != null)
                    operations = document.Operations;
                else if (batch != null)
                    operations = batch.Operations;
                else if (output != null)
                    operations = output.Operations;

                int index = 0;
                // A child missing from the chosen list selects the whole list. Example: with 5
                // operations and the child at position 2, items 0 to 2 are returned; if absent,
                // index 4 returns all 5.
                if (operations.Contains(child))
                    index = operations.IndexOf(child);
                else
                    index = operations.Count - 1;
                for (int i = 0; i <= index; i++)
                {
                    list.Add(operations.ElementAt(i));
                }
            }
            return list;
        }
    }
    public static class IHierarchicalDataExtensions
    {
        /// <summary>The nearest ancestor of type T (called as a static method; the extension form is the core's).</summary>
        public static T FindAncestorOfType<T>(IHierarchicalData data) where T : class
        {
            return HierarchicalDataExtensions.FindAncestorOfType<T>(data);
        }

        public static Project GetProject(this IHierarchicalData child)
        {
            return child.FindAncestorOfType<Project>();
        }

        /// <summary>
        /// Null data gives null. The first batch, document or page ancestor found, in that order,
        /// decides the result even when its CurrentImage is null; the project is tried last and
        /// only when it has images.
        /// </summary>
        public static ImageDefinition GetCurrentImage(this IHierarchicalData data)
        {
            if (data == null)
                return null;
            BatchDefinition batch = data.FindAncestorOfType<BatchDefinition>();
            if (batch != null)
                return batch.CurrentImage;
            DocumentDefinition document = data.FindAncestorOfType<DocumentDefinition>();
            if (document != null)
                return document.CurrentImage;
            PageDefinition page = data.FindAncestorOfType<PageDefinition>();
            if (page != null)
                return page.CurrentImage;
            var first = data.GetProject();
            if (first != null && first.Images.Any())
                return first.CurrentImage;
            return null;
        }
    }
}
