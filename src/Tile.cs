/*
 * Represents one board square. It forwards clicks to Game.TilePressed and switches its material
 * between the original, the robot's selectedMat and Game's highlight material. While highlighted
 * it blinks between highlight and original every 0.2 s. ResetMat restores the original after 0.25
 * s unless the tile is selected or highlighted.
 */
using UnityEngine;
using System.Collections;

public class Tile : MonoBehaviour
{
	public Robot robot;
	Game game;
	Material originalMat;
	bool selected, highlight;
	float highlightTimer, highlightDelay = 0.2f;
	bool highlightOn;
    MeshRenderer meshRenderer;

    void Start()
    {
		// Game is found through the Canvas's Offline component, so that Canvas must exist when the
		// tile starts.
		game = GameObject.Find("Canvas").GetComponent<Offline>().game.GetComponent<Game>();
        meshRenderer = GetComponent<MeshRenderer>();
        originalMat = meshRenderer.material;
	}

    void OnMouseDown()
	{
		game.TilePressed(this, false);
    }


    public void ResetMat()
    {
        StartCoroutine(ResetMat2());
    }


    IEnumerator ResetMat2()
    {
        
        yield return new WaitForSeconds(0.25f);
        OnMouseUp();
    }

	void OnMouseUp()
    {
        if (selected || highlight)
        {
            return;
        }

		meshRenderer.material = originalMat;
	}

	public void Highlight(bool highlight)
	{
		this.highlight = highlight;
		highlightOn = true;
		highlightTimer = highlightDelay;
		// Turning the highlight off falls back to the selected material while selected, which
		// reads robot.selectedMat and so needs robot to be set.
		meshRenderer.material = highlight ? game.highlightTileMat : (selected ? robot.selectedMat : originalMat);
	}

    public void ShowSelected(bool selected)
    {
        this.selected = selected;
        meshRenderer.material = selected ? robot.selectedMat : originalMat;
    }

	void Update()
	{
		if(highlight)
		{
			// Each 0.2 s toggles highlightOn; Highlight() starts it on, so the first flip shows
			// the original material.
			if((highlightTimer -= Time.deltaTime) < 0)
			{
				highlightTimer = highlightDelay;
				highlightOn = !highlightOn;
				meshRenderer.material = highlightOn ? game.highlightTileMat : originalMat;
			}
		}
	}
}
