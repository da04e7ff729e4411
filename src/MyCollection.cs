/*
 * Static helpers that parse separator-delimited text into int, uint or float lists and join int or
 * uint lists back. They round-trip: [1,2,3] with ',' becomes "1,2,3" and parses back to the same
 * list, and an empty list gives an empty string, which parses back to an empty list. Further
 * helpers order children by name and map screen points onto a canvas.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MyCollection
{
    // 문자열을 숫자 리스트로 파싱
    public static List<int> ConvertStringIntoIntegerList(string dataString, char separator)
    {
        List<int> integerList = new List<int>();

        // An empty string returns an empty list. A null string passes this check, and Split then
        // throws. An empty piece such as the middle of "1,,2" makes Parse throw FormatException.
        if (dataString != string.Empty)
        {
            string[] integerArray = dataString.Split(separator);

            foreach (string str in integerArray)
            {
                integerList.Add(int.Parse(str));
            }
        }
        return integerList;
    }


    public static List<uint> ConvertStringIntoUnsignedIntegerList(string dataString, char separator)
    {
        List<uint> unsignedIntegerList = new List<uint>();

        if (dataString != string.Empty)
        {
            string[] integerArray = dataString.Split(separator);

            foreach (string str in integerArray)
            {
                // uint.Parse throws OverflowException for negative numbers such as "-1".
                unsignedIntegerList.Add(uint.Parse(str));
            }
        }
        return unsignedIntegerList;
    }


    public static List<float> ConvertStringIntoFloatList(string dataString, char separator)
    {
        List<float> floatList = new List<float>();

        if (dataString != string.Empty)
        {
            string[] floatArray = dataString.Split(separator);

            foreach (string str in floatArray)
            {
                // Invariant culture makes "1.5" parse the same on every device locale. For
                // example, "1.5,2" with ',' gives [1.5, 2].
                floatList.Add(float.Parse(str, System.Globalization.CultureInfo.InvariantCulture));
            }
        }
        return floatList;
    }

    //================================================================
    // 리스트를 스트링으로 만드는 메서드들
    //================================================================
    public static string ConvertIntegerListInString(List<int> integerList, char separator)
    {
        string dataString = string.Empty;

        int idx = 0;
        foreach (int data in integerList)
        {
            // The separator goes only between items, so [4,7] becomes "4,7".
            if (idx > 0)
            {
                dataString += separator;
            }
            dataString += data.ToString();

            ++idx;
        }
        return dataString;
    }


    public static string ConvertUnsignedIntegerListInString(List<uint> unsignedIntegerList, char separator)
    {
        string dataString = string.Empty;

        int idx = 0;
        foreach (uint data in unsignedIntegerList)
        {
            if (idx > 0)
            {
                dataString += separator;
            }
            dataString += data.ToString();

            ++idx;
        }
        return dataString;
    }

    public static void SortChildren(GameObject o)
    {
        List<Transform> children = new List<Transform>();
        // Children are copied into a list first, because SetSiblingIndex reorders the very
        // collection being enumerated.
        foreach (Transform child in o.transform)
            children.Add(child);
        // NaturalComparer decides the order by name, and the sorted position becomes each sibling
        // index.
        children.Sort(CompareTransform);
        for (int i = 0; i < children.Count; i++)
            children[i].SetSiblingIndex(i);
    }

    static int CompareTransform(Transform lhs, Transform rhs)
    {
        return new NaturalComparer().Compare(lhs.name, rhs.name);
    }

    public static Vector3 ConvertPosToCanvasPos(Canvas myCanvas, Vector3 pos)
    {
        Vector2 position;
        // Converts the screen point to a local point in the canvas rectangle using the canvas
        // camera, and then to world space. The bool result of the conversion is not checked.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(myCanvas.transform as RectTransform, pos, myCanvas.worldCamera, out position);
        return myCanvas.transform.TransformPoint(position);
    }
}
