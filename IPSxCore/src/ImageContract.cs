/*
    Implements paperflow image element.
 */


namespace IPSxCore
{
    /// <summary>
    /// Image starts null; Variables is never null unless null is assigned.
    /// </summary>
    public class ImageContract
    {

        /// <summary>
        /// Contract image
        /// </summary>
        public Image Image { get; set; }
        /// <summary>
        /// Initializes instance of <see cref="ImageContract"/> class.
        /// </summary>
        public ImageContract()
        {
            Variables = new VariableCollection();
        }




        /// <summary>
        /// Variables
        /// </summary>
        public VariableCollection Variables { get; set; }
    }
}
