/*
 * These are predicates that pick image nodes by type, side or both. Each instance binds one match
 * method in its constructor and exposes it through Match. The static fields offer ready-made
 * filters for each combination.
 */
namespace IPSxCore
{
    using System;
    using Extensions;
    using System.Drawing;
    using System.Windows;
    using BitMiracle.LibTiff.Classic;

    public class ImageSearch
    {
        public static ImageSearch Front = new ImageSearch(ImageSide.Front);
        public static ImageSearch Rear = new ImageSearch(ImageSide.Rear);

        /// <summary>
        /// Type-only searches match images on either side.
        /// </summary>
        public static ImageSearch Color = new ImageSearch(ImageType.Rgb24);
        public static ImageSearch Grayscale = new ImageSearch(ImageType.Gray8);
        public static ImageSearch Bitonal = new ImageSearch(ImageType.Bitonal);

        /// <summary>
        /// Combined searches need both the image type and the side to match.
        /// </summary>
        public static ImageSearch FrontColor = new ImageSearch(ImageType.Rgb24, ImageSide.Front);
        public static ImageSearch RearColor = new ImageSearch(ImageType.Rgb24, ImageSide.Rear);

        public static ImageSearch FrontGrayscale = new ImageSearch(ImageType.Gray8, ImageSide.Front);
        public static ImageSearch RearGrayscale = new ImageSearch(ImageType.Gray8, ImageSide.Rear);

        public static ImageSearch FrontBitonal = new ImageSearch(ImageType.Bitonal, ImageSide.Front);
        public static ImageSearch RearBitonal = new ImageSearch(ImageType.Bitonal, ImageSide.Rear);

        public Func<Node, bool> Match
        { 
            get => _match;
        }

        readonly ImageType _type;
        readonly ImageSide _side;
        /// <summary>
        /// The delegate is fixed by whichever constructor ran; fields the chosen method doesn't
        /// read keep their defaults.
        /// </summary>
        readonly Func<Node, bool> _match;

        public ImageSearch(ImageType type)
        {
            _type = type;
            _match = new Func<Node, bool>(IsMatchType);
        }

        public ImageSearch(ImageSide side)
        {
            _side = side;
            _match = new Func<Node, bool>(IsMatchSide);
        }
        public ImageSearch(ImageType type, ImageSide side)
        {
            _type = type;
            _side = side;
            _match = new Func<Node, bool>(IsMatch);
        }

        private bool IsMatch(Node node)
        {
            // A node whose Type is not Image never matches, whatever its image type or side.
            return(node.Type == ItemType.Image && node.ImageType == _type && node.Side == _side);
        }

        private bool IsMatchSide(Node node)
        {
            // Image type is not checked, so every image type on that side matches.
            return (node.Type == ItemType.Image && node.Side == _side);
        }

        private bool IsMatchType(Node node)
        {
            return(node.Type == ItemType.Image && node.ImageType == _type);
        }
    }
}
