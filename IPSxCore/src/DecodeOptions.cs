/*
 * Holds the settings for one image decode: flag bits, page, scale, target width and height, and a
 * crop rectangle, with a fixed sequential field layout and 8-byte packing. The constructor sets
 * the baseline values, and IsDefault tests against that baseline. Two shared instances are built
 * on first use: one plain, one header-only. Rotation lives in the low two bits of the flags.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;


namespace IPSxCore
{
   
	[StructLayout(LayoutKind.Sequential, Pack = 8)]
	public class DecodeOptions
	{
		#region stored information
		/// <summary>
		/// Built on first read of Default or Header and then shared, so any change made through one
		/// reference is seen by every caller.
		/// </summary>
		private static DecodeOptions defaultInstance;

		private static DecodeOptions headerInstance;

		private DecodeFlags flags;

		private int page;

		private int scale;

		private int width;

		private int height;

		private RECT crop;
		#endregion

		public static DecodeOptions Default
		{
			get
			{
				return defaultInstance ?? (defaultInstance = new DecodeOptions());
			}
		}

		public static DecodeOptions Header
		{
			get
			{
				return headerInstance ?? (headerInstance = new DecodeOptions(DecodeFlags.HeaderOnly));
			}
		}

		public DecodeOptions(DecodeFlags flags = DecodeFlags.Rotation0, int page = 0)
		{
			this.flags = flags;
			this.page = page;
			width = 0;
			height = 0;
            scale = 8;
            crop.top = 0;
            crop.left = 0;
            // A right and bottom of -1 mean there is no crop, which is what HasCrop tests.
            crop.right = -1;
            crop.bottom = -1;
		}

		public bool HasCrop()
		{
			return crop.right != -1 && crop.bottom != -1;
		}

		public bool IsDefault()
		{
			// Page is not compared, so a non-zero page still counts as default.
			return flags == DecodeFlags.Rotation0 && scale == 8 && width == 0 && height == 0 && !HasCrop();
		}

		/// <summary>
		///  Specifies the orientation
		/// </summary>
		public Rotation Orientation
		{
			get
			{
				return (Rotation)((int)flags & 3);
			}
			set
			{
				int bits = (int)flags;
				// -4 clears the low two bits. For example, flags 0b1101 with value 2 gives 0b1100
				// | 2 = 0b1110. A value above 3 would set other flag bits.
				bits = (bits & -4);
				bits |= (int)value;
				flags = (DecodeFlags)bits;
			}
		}
		#region Getters and Setters

        public DecodeFlags Flags
		{
			get
			{
				return flags;
			}

			set
			{
				flags = value;
			}
		}

		public int Page
		{
			get
			{
				return page;
			}

			set
			{
				page = value;
			}
		}

		public int Scale
		{
			get
			{
				return scale;
			}

			set
			{
				scale = value;
			}
		}

		public int Width
		{
			get
			{
				return width;
			}

			set
			{
				width = value;
			}
		}

		public int Height
		{
			get
			{
				return height;
			}

			set
			{
				height = value;
			}
		}

		public RECT Crop
		{
			get
			{
				return crop;
			}

			set
			{
				crop = value;
			}
		}

        public void SetCropPercent(int value)
        {
            flags |= DecodeFlags.CropInPercent;
            crop.left = value;
            crop.top = value;
            // For value 10 the rectangle is 10,10,-10,-10. Value 1 makes right and bottom -1, so
            // HasCrop reports no crop.
            crop.right = -value;
            crop.bottom = -value;
        }
        #endregion
    }
}
