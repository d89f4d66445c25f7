namespace RenvaVel
{
    /// <summary>An entry of a list of choices: the text shown and the content it stands for.</summary>
    public class CustomContentSample
    {
        public CustomContentSample(string description, string customContent)
        {
            Description = description;
            CustomContent = customContent;
        }

        public string Description { get; private set; }

        public string CustomContent { get; private set; }

        public override string ToString()
        {
            return Description;
        }
    }
}
