/*
 * Turns mouse input on a letter tile into board actions, in one of two modes set by CanSwipe. A
 * press selects the tile on the shared BoardManager and sets its isPressed flag. In swipe mode,
 * the release direction picks a neighbour to swap with. In trail mode, each tile hovered during
 * the press adds its letter to board.UserMade and turns green. On release in trail mode, the word
 * is checked and every tile's hasAdded flag is cleared for the next drag.
 */
using UnityEngine;
using UnityEngine.UI;

public class TileScript : MonoBehaviour
{
    private bool hasAdded = false;
	public bool CanSwipe = false;
	public BoardManager board;

    // Use this for initialization
    void Start()
    {
        board = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<BoardManager>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnMouseDown()
    {
        if (!board.isWaiting)
        {
            board.isPressed = true;
            board.SelectTile(gameObject, Input.mousePosition);
            // Clearing the word here starts each drag with an empty word.
            board.UserMade = string.Empty;
            if (GameObject.Find("AFKText") != null)
                GameObject.Find("AFKText").GetComponent<Text>().text = string.Empty;
        }
    }

    private void OnMouseUp()
    {
        // A press that OnMouseDown refused while the board was waiting has nothing to release.
        if (!board.isPressed)
            return;
        board.isPressed = false;
        Vector2 forw = new Vector2((Input.mousePosition.x - board.pressedMouseCoords.x), (Input.mousePosition.y - board.pressedMouseCoords.y));
        // Normalising turns the ±0.5 tests below into angle checks: a drag of (1, 3) becomes about
        // (0.32, 0.95) and counts as up, while (1, 1) becomes about (0.71, 0.71), matches no
        // direction and scrambles.
        forw.Normalize();

        // Swipin'
        if (CanSwipe)
        {
            if (forw.y > 0 && forw.x > -.5f && forw.x < .5f && board.HasTileAbove(board.selectedIndex))
            {
                board.SwapTile(board.indices[board.selectedIndex + 1]);
            }
            else if (forw.y < 0 && forw.x > -.5f && forw.x < .5f && board.HasTileBelow(board.selectedIndex))
            {
                board.SwapTile(board.indices[board.selectedIndex - 1]);
            }
            else if (forw.x < 0 && forw.y > -.5f && forw.y < .5f && board.HasColumnLeft(board.selectedIndex))
            {
                board.SwapTile(board.indices[board.selectedIndex - board.ySize]);
            }
            else if (forw.x > 0 && forw.y > -.5f && forw.y < .5f && board.HasColumnRight(board.selectedIndex))
            {
                board.SwapTile(board.indices[board.selectedIndex + board.ySize]);
            }
            else
            {
                board.CrossScramble();
            }
        }

        // Trail Words
        else
        {
			bool valid = false;
			if (board.UserMade.Length >= board.MinLetters && board.UserMade.Length <= board.MaxLetters)
				valid = board.isWaiting = board.DeScramble();
			
			foreach (GameObject t in GameObject.FindGameObjectsWithTag("Tile")){
				if (!valid)
					t.GetComponent<TextMesh>().color = Color.white;
				
				// Without this reset, a tile used once could never be added to a later word.
				t.GetComponent<TileScript>().hasAdded = false;
			}
		}
    }

    private void OnMouseOver()
    {
        if (board != null)
        {
            if (!CanSwipe && !board.isWaiting && board.isPressed && !hasAdded && 
                board.UserMade.Length < board.MaxLetters)
            {
                board.UserMade += GetComponent<TextMesh>().text;
                hasAdded = true;
                GetComponent<TextMesh>().color = Color.green;
                GetComponent<AudioSource>().Play();

                if (GameObject.Find("AFKText") != null)
                    GameObject.Find("AFKText").GetComponent<Text>().text += GetComponent<TextMesh>().text;
            }
        }
    }
}
