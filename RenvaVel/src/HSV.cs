/*
 * Immutable carrier for hue, saturation and value components, with no conversion or range
 * checking.
 */
namespace RenvaVel
{
    struct HSV
    {
        readonly double m_hue;
        readonly double m_saturation;
        readonly double m_value;

        /// <summary>
        /// The constructor stores each argument unchanged, so out-of-range components pass through
        /// as given.
        /// </summary>
        public HSV(double hue, double saturation, double value)
        {
            m_hue = hue;
            m_saturation = saturation;
            m_value = value;
        }

        public double Hue
        {
            get { return m_hue; }
        }

        public double Saturation
        {
            get { return m_saturation; }
        }

        public double Value
        {
            get { return m_value; }
        }
    }
}
