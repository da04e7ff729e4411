/*
 * Moves the object along a sine wave every frame, around a stored start position, on y or on x.
 * Run and Stop switch the motion on and off, and ChangeUpDownDirection re-bases it on the current
 * position.
 */
using UnityEngine;

public class FloatingObject : MonoBehaviour
{
    float tempY;
    public float amplitude = 2.0f; //낮게 뜰 높이- 암플리튜드가 크면 많이 뜨겠죠
    public Vector3 startPos = new Vector3(); //뜨는 객체의 스타트 포지션은 바로 이곳
    public float speed = 5.0f;
    bool updown = true;
    bool isRun = true;

    void Start()
    {
        tempY = 0;
        startPos = transform.position;
    }

    void Update()
    {
        if (isRun)
        {
            // The phase comes from Time.time, not from time spent running, so after Stop and Run
            // the motion picks up the current phase. With amplitude 2 the object swings from start
            // minus 2 to start plus 2.
            tempY = amplitude * Mathf.Sin(speed * Time.time);
            Vector3 pos = new Vector3();

            if (updown)
            {
                pos = new Vector3(transform.position.x, startPos.y + tempY, transform.position.z);
            }
            else
            {
                pos = new Vector3(startPos.x + tempY, transform.position.y, transform.position.z);
            }
            transform.position = pos;
        }
    }

    public void Run()
    {
        isRun = true;
    }

    public void Stop()
    {
        isRun = false;
    }

    //위아래 or 좌우 방향 변경에 사용
    public void ChangeUpDownDirection(bool _updown)
    {
        // Re-basing centers the new axis on where the object stands now.
        startPos = transform.position;
        updown = _updown;
    }
}
