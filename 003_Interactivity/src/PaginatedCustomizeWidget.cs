/*
 * Base for customize panels that show a list one page at a time. currentPage is zero-based.
 * Subclasses report the item count and build or tear down a page, while this class moves between
 * pages, plays the arrow sound and rewrites the page label.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using dalnevex.soccer;
using I2.Loc;

public abstract class PaginatedCustomizeWidget : MonoBehaviour
{
    [SerializeField]
    protected UIScreen_Customize parent;
    [SerializeField]
    protected GridLayoutGroup grid;
    [SerializeField]
    private TextMeshProUGUI pageLabel;
    [SerializeField]
    private Localize localize;

    [SerializeField]
    protected int itemsPerPage = 6;
    protected int currentPage;

    public void Initialize()
    {
        loadCurrentPage();

        UpdatePageXOfY();
    }

    public void Remove()
    {
        unloadPage();
    }

    public void ClickNext()
    {
        // Index of the last page: 13 items at 6 per page give (13 - 1) / 6 = 2, so pages 0 to 2;
        // with no items, integer division gives 0.
        int maxPages = (Size() - 1) / itemsPerPage;

        if (currentPage < maxPages)
        {
            currentPage++;

            loadCurrentPage();

            UpdatePageXOfY();
            AudioController.Play("Button_Arrow");
        }
    }

    public void ClickPrevious()
    {
        if( currentPage > 0 )
        {
            currentPage--;
            
            loadCurrentPage();

            UpdatePageXOfY();
            AudioController.Play("Button_Arrow");
        }
    }

    public void UpdatePageXOfY()
    {
        int maxPages = (Size() - 1) / itemsPerPage;

        // refresh I2 language...
        localize.OnLocalize();

        // The label holds the localized template again, so the placeholders can be replaced; on
        // page 0 of pages 0 to 2 it reads 1 and 3.
        string pageString = pageLabel.text;
        pageString = pageString.Replace("[x]", (currentPage + 1).ToString());
        pageString = pageString.Replace("[y]", (maxPages + 1).ToString());
        pageLabel.text = pageString;
    }

    public abstract void DeselectButtons();
    public abstract int Size();
    protected abstract void unloadPage();
    protected abstract void loadCurrentPage();
}
