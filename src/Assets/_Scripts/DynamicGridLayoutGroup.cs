/*
 * Sizes the cells of the attached GridLayoutGroup so that column by row cells fill this
 * RectTransform, recomputing whenever its size changes, in edit mode as well. After each resize it
 * waits half a second, then copies the best-fit font sizes of the first name, price and
 * description texts to the other texts in their arrays, so all items share one size per kind of
 * text.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

[RequireComponent(typeof(GridLayoutGroup))]
[ExecuteInEditMode]
public class DynamicGridLayoutGroup : MonoBehaviour {
    [SerializeField]
    public int column=1;
    /// <summary>
    /// The property clamps the serialized column to at least 1 and writes the clamp back, so the
    /// size formula never divides by zero; Row does the same for row.
    /// </summary>
    private int Column
    {
        get
        {
            if (column < 1) column = 1;
            return column;
        }
    }
    [SerializeField]
    public int row = 1;
    private int Row
    {
        get
        {
            if (row < 1) row = 1;
            return row;
        }
    }

    private RectTransform parent;
    private GridLayoutGroup grid;
	
	public Text[] itemNames;
	public Text[] itemPrices;
	public Text[] itemDescriptions;

	private int itemNameTextSize;
	private int itemPriceTextSize;
	private int itemDescriptionTextSize;

    void Awake ()
	{
        parent = this.gameObject.GetComponent<RectTransform>();
        grid = this.gameObject.GetComponent<GridLayoutGroup>();

        // This runs once on wake, so the cell size is set before any resize happens.
        OnRectTransformDimensionsChange();
	}

	IEnumerator updateTextSizes()
	{
		// The delay gives the text generators time to work out their best-fit sizes after the
		// layout change.
		yield return new WaitForSeconds(0.5f);	

		// Index 0 of each array is the reference size, so each array needs at least one entry.
		itemNameTextSize = itemNames[0].cachedTextGenerator.fontSizeUsedForBestFit;
		itemPriceTextSize = itemPrices[0].cachedTextGenerator.fontSizeUsedForBestFit;
		itemDescriptionTextSize = itemDescriptions[0].cachedTextGenerator.fontSizeUsedForBestFit;

		for (int i=1; i<itemNames.Length;++i)
		{
			itemNames[i].fontSize = itemNameTextSize;
		}
		
		for (int i=1; i<itemPrices.Length;++i)
		{
			itemPrices[i].fontSize = itemPriceTextSize;
		}
		
		for (int i=0; i<itemDescriptions.Length;++i)
		{
			itemDescriptions[i].fontSize = itemDescriptionTextSize;
		}
  }
	
	void OnRectTransformDimensionsChange ()
	{
		// Components are fetched again if they are missing, because this callback can be reached
		// without Awake having filled them.
		if(parent == null) parent = this.gameObject.GetComponent<RectTransform>();
        if (grid == null) grid = this.gameObject.GetComponent<GridLayoutGroup>();

		// A flexible constraint lets the computed cellSize alone decide how many cells fit on each
		// line.
		grid.constraint = GridLayoutGroup.Constraint.Flexible;
        // This equals (width - spacing*(columns-1) - left - right) / columns; for example, width
        // 1000 with 3 columns, spacing 10 and padding 20 on each side gives (1000-20-40)/3 ≈
        // 313.3.
        float width = parent.rect.width/Column - grid.spacing.x*(Column-1)/Column - (float)(grid.padding.left) /Column - (float)(grid.padding.right) /Column;
        float heigth = parent.rect.height/Row - grid.spacing.y*(Row-1)/Row - (float)(grid.padding.top) / Row - (float)(grid.padding.bottom) / Row;

        // A non-finite size from a degenerate rect falls back to zero instead of being assigned.
        if (float.IsInfinity(width) || float.IsNaN(width) || float.IsInfinity(heigth) || float.IsNaN(heigth))
        {
            grid.cellSize = Vector2.zero;
        }
       else grid.cellSize = new Vector2(width, heigth);

		// Each resize starts a new coroutine, and earlier ones keep running.
		StartCoroutine(updateTextSizes());
	}
}
