/*
 * Gives the map scroll view a parallax effect: each child layer of the scroller except the last is
 * shifted by an amount proportional to the horizontal scroll change, scaled by its entry in
 * factorList.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MapPage : MonoBehaviour {

	public MenuController menuControllerRef;
	public ScrollRect scroller;
    public List<float> factorList;

	private List<Transform> layers = new List<Transform>();
	private float point;



	void Start () {
	  InitLayers();     
      point = scroller.normalizedPosition.x;
	}

    void Update()
    {
        // Scrolling turns on with the first key or mouse press made while the menu is not loading.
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
        float restPos = 0;
        // The normalized change is scaled by 1000 and applied opposite to the scroll direction,
        // e.g. x moving from 0.50 to 0.48 gives +20 times each layer's factor.
        float posDifference = Mathf.Abs(point - pos.x) * 1000f;
        
        // left
        if (point > pos.x) restPos = posDifference;
        // right
        else if (point < pos.x) restPos = -posDifference;

        for (int i = 0; i < layers.Count - 1; i++)  // except button layer.   
        {
            layers[i].position += new Vector3(restPos * factorList[i], 0f);
        }    
        
        point = pos.x;
    }
}
