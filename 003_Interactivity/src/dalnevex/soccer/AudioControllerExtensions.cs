/*
 * Adds a StopCategory call that fades out every audio item in a named category and does nothing
 * when the category does not exist.
 */
namespace dalnevex.soccer
{
    public static class AudioControllerExtensions
    {
        public static void StopCategory(this AudioController au, string category, float fadeOut)
        {
            if (AudioController.GetCategory(category) == null)
            {
                return;
            }

            // Each item in the category is stopped by its name, using the same fadeOut.
            AudioItem[] audioitems = AudioController.GetCategory(category).AudioItems;
            foreach(AudioItem au_itm in audioitems)
            {
                AudioController.Stop(au_itm.Name, fadeOut);
            }
        }
    }
}
