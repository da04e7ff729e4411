/*
 * Shifts the scroll view's child layers by different amounts as it scrolls, giving a parallax
 * effect. Scrolling itself is enabled on the first key press while the menu is not loading.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapViewer : MonoBehaviour {

	public MenuController menuControllerRef;
	public ScrollRect scroller;

	public List<float> factorList;
	List<Transform> layers = new List<Transform>();

	float point;

	void Start()
	{
		InitLayers();
		point = 0.5f;
	}

	void Update()
	{
		if (Input.anyKeyDown && !menuControllerRef.GetIsLoading())
		{
			scroller.enabled = true;
		}
	}
	
	void InitLayers()
	{
		for (int i = 0; i < scroller.transform.childCount; i++)
		{
			layers.Add(scroller.transform.GetChild(i));
			scroller.onValueChanged.AddListener(ParallaxScrolling);
		}
	}

	public void ParallaxScrolling(Vector2 pos)
	{
		float direction = 0;
		// The offset is the horizontal scroll change times 1000, with the opposite sign. Moving
		// pos.x from 0.5 to 0.52 gives -20, so layer i moves by -20 times factorList[i].
		float number = Mathf.Abs(point - pos.x) * 1000;
		
		if (point > pos.x)
		{
			direction = number;
		}
		else if (point < pos.x)
		{
			direction = -number;
		}
		
		for (int i = 0; i < layers.Count - 1; i++)
		{
			layers[i].position += new Vector3(direction * factorList[i], 0f);
		}
		
		point = pos.x;
	}
}
