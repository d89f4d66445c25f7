/*
 * Converts NodeColor values, spaced 256 apart, to and from names and indexes 0 to 7, and lazily
 * loads and caches each color's tag icons from application resources.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace IPSxCore
{
    public static class ColorExtension
    {
        public static IEnumerable<NodeColor> All => all;
        public static IEnumerable<string> AllAsString => names;
        /// <summary>
        /// Dividing by 256 gives the name slot, so a value of 768 reads names[3], "Blue".
        /// </summary>
        public static string GetName(this NodeColor color) => names[(int)color / 256];
        public static bool TryParse(string text, out NodeColor color)
        {
            color = NodeColor.None;

            if (string.IsNullOrEmpty(text))
                return false;

            // The bound of 8 matches the name count; a match at position i yields i * 256, so
            // "green" gives 512.
            for (int index = 0; index < 8; index++)
            {
                if (text.Equals(names[index], StringComparison.InvariantCultureIgnoreCase))
                {
                    color = (NodeColor)(index * 256);
                    return true;
                }
            }
            return false;
        }
        public static int GetIndex(this NodeColor color)
        {
            return (int)color / 256;
        }
        public static NodeColor GetNodeColorFromIndex(int index)
        {
            index *= 256;

            // Out-of-range indexes fall back to None; index 8 scales to 2048, above 0x700, and
            // becomes 0.
            if (index < 0 || index > 0x700)
                index = 0;

            return (NodeColor)index;
        }
        public static ImageSource GetTagIcon(this NodeColor color)
        {
            int index = color.GetIndex();

            // A null lookup is not remembered, so a missing resource is searched again on every
            // call.
            if (tagImages[index] is null)
                tagImages[index] = Application.Current.TryFindResource($"Tag{color}Image") as ImageSource;

            return tagImages[index];
        }

        private static ImageSource[] tagImages = new ImageSource[8];
        public static ImageSource GetTaggedIcon(this NodeColor color)
        {
            int index = color.GetIndex();

            // Slot 0 is never filled, so None always returns null.
            if(index != 0)
            {
                if (taggedImages[index] is null)
                    taggedImages[index] = Application.Current.TryFindResource($"Tagged{color}Image") as ImageSource;
            }

            return taggedImages[index];
        }
        private static ImageSource[] taggedImages = new ImageSource[8];


        /// <summary>
        /// Kept in index order, matching names.
        /// </summary>
        private static NodeColor[] all = new NodeColor[]
        {
            NodeColor.None,
            NodeColor.Red,
            NodeColor.Green,
            NodeColor.Blue,
            NodeColor.Cyan,
            NodeColor.Yellow,
            NodeColor.Magenta,
            NodeColor.ToDelete
        };
        private static readonly string[] names = new string[]
        {
            nameof(NodeColor.None),
            nameof(NodeColor.Red),
            nameof(NodeColor.Green),
            nameof(NodeColor.Blue),
            nameof(NodeColor.Cyan),
            nameof(NodeColor.Yellow),
            nameof(NodeColor.Magenta),
            nameof(NodeColor.ToDelete),
        };
    }
}
