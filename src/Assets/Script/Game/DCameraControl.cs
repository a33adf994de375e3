/*
 * Drives the battle camera by moving and zooming it over time with iTween and coroutines while
 * cameraLock is held. While locked, or during PVP play, Update calls DefenceMain.adjustCamera
 * every frame. Every other method reads the camera stored by initCamera, so initCamera must run
 * first. Horizontal targets are derived from the orthographic size so that the view's edge lands
 * on the DefenceBGControl.maxCameraX limit.
 */
using System.Collections;
using UnityEngine;

/*!
  World의 카메라 움직임을 담당한다.
*/
public class DCameraControl : MonoBehaviour
{
    Camera camera;
    //! 카메라가 잠겨있는지 체크.(false = unlock, true = lock)
    bool cameraLock;

    void Update ()
    {
        // Runs every frame while a scripted move holds the lock, and throughout PVP play even when
        // unlocked.
        if (cameraLock || (InterDefence.type == InterDefence.DefenceType.PVP && DefenceMain.state == DefenceMain.DefenceState.Play))
        {
            DefenceMain.adjustCamera();
        }
    }

    public void initCamera (Camera cam)
    {
        camera = new Camera();
        camera = cam;
    }

    public void lockCamera()
    {
        cameraLock = true;
    }

    public void unlockCamera()
    {
        cameraLock = false;
    }

    public bool isLock()
    {
        return cameraLock;
    }

    public void initDefenceCamMove (Camera cam)
    {
        lockCamera();

        Vector3 v = camera.transform.position;
        float time = 0.5f;

        // Clamps the size into [minCameraSize, maxCameraSize]. Below the minimum, the width uses
        // minCameraSize while the camera itself is set to 5.
        float cameraSize = camera.orthographicSize;
        if (cameraSize > DefenceBGControl.maxCameraSize)
        {
            cameraSize = DefenceBGControl.maxCameraSize;
            camera.orthographicSize = cameraSize;
        }
        else if (cameraSize < DefenceBGControl.minCameraSize)
        {
            cameraSize = DefenceBGControl.minCameraSize;
            camera.orthographicSize = 5f;
        }

        // orthographicSize is half the view height, so size * 16 / 9 is half the width of a 16:9
        // view. With size 5 and maxCameraX 20, the camera goes to x = -20 + 8.89 = -11.11, which
        // puts the left view edge at -20.
        float width = cameraSize * 16f / 9f;
        v.x = -DefenceBGControl.maxCameraX + width;

        // After the 1 s delay and 0.5 s move, iTween calls unlockCamera on the moved camera's
        // GameObject.
        iTween.MoveTo (camera.gameObject, iTween.Hash ("position", v, "time", time, "delay", 1f, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "unlockCamera"));
    }

    public void initTowerCamMove()
    {
        Vector3 v = camera.transform.position;
        float time = 0.5f;

        float cameraSize = camera.orthographicSize;
        if (cameraSize > DefenceBGControl.maxCameraSize)
        {
            cameraSize = DefenceBGControl.maxCameraSize;
            camera.orthographicSize = cameraSize;
        }
        else if (cameraSize < DefenceBGControl.minCameraSize)
        {
            cameraSize = DefenceBGControl.minCameraSize;
            camera.orthographicSize = 5f;
        }

        float width = cameraSize * 16f / 9f;
        v.x = -DefenceBGControl.maxCameraX + width;

        // Uses the same target as initDefenceCamMove, but starts after 5 s and does not take the
        // lock beforehand.
        iTween.MoveTo (camera.gameObject, iTween.Hash ("position", v, "time", time, "delay", 5f, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "unlockCamera"));
    }

    public void initPvpCamMove ()
    {
        StartCoroutine (maxZoomOutAuto (2f));
    }

    public void cameraToBase (bool isLeft, float time = 1f)
    {
        float cameraSize = camera.orthographicSize;
        float move_time = time;
        Vector3 v = camera.transform.position;

        lockCamera();

        if (cameraSize > DefenceBGControl.maxCameraSize)
        {
            cameraSize = DefenceBGControl.maxCameraSize;
            camera.orthographicSize = cameraSize;
        }
        else if (cameraSize < DefenceBGControl.minCameraSize)
        {
            cameraSize = DefenceBGControl.minCameraSize;
            camera.orthographicSize = 5f;
        }

        float width = cameraSize * 16f / 9f;
        if (isLeft)
        {
            v.x = -DefenceBGControl.maxCameraX + width;
        }
        else
        {
            // Mirrors the left-hand target, placing the view's right edge at maxCameraX.
            v.x = DefenceBGControl.maxCameraX - width;
        }
        iTween.MoveTo (camera.gameObject, iTween.Hash ("position", v, "time", move_time, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "unlockCamera"));
    }

    public void cameraToHeadUnit (bool isLeft, float time = 1f)
    {
        DMBase db = isLeft ? DefenceMain.base1 : DefenceMain.base2;

        float cameraSize = camera.orthographicSize;
        float move_time = time;
        Vector3 v = db.headUnit.spineObject.transform.position;
        // When the head unit is the castle, x is forced to the left limit for either side. The
        // move always takes 1 s.
        if (db.headUnit == db.castle)
            v.x = -DefenceBGControl.maxCameraX;

        autoCameraMoveTo (v, 1.0f);
    }

    public void cameraToMid (bool isLeft, float time = 1f)
    {
        float cameraSize = camera.orthographicSize;
        float move_time = time;
        Vector3 v = camera.transform.position;

        lockCamera();

        if (cameraSize > DefenceBGControl.maxCameraSize)
        {
            cameraSize = DefenceBGControl.maxCameraSize;
            camera.orthographicSize = cameraSize;
        }
        else if (cameraSize < DefenceBGControl.minCameraSize)
        {
            cameraSize = DefenceBGControl.minCameraSize;
            camera.orthographicSize = 5f;
        }

        float width = cameraSize * 16f / 9f;
        // Only x changes, centring the view; y and z keep their current values.
        v.x = 0f;
        iTween.MoveTo (camera.gameObject, iTween.Hash ("position", v, "time", move_time, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "unlockCamera"));
    }

    public void autoCameraZoomOutMid (float duration)
    {
        StartCoroutine (midZoomOutAuto (1f));
    }

    IEnumerator maxZoomOutAuto (float duration)
    {
        float time = 0f;
        // addSize is fixed at the start and applied in per-frame slices of deltaTime / duration;
        // for example, going from size 5 to max 8 over 2 s adds 1.5 per second. The last frame
        // adds its full slice even past duration, so the size can end slightly beyond the target.
        float addSize = DefenceBGControl.maxCameraSize - camera.orthographicSize;
        while (time < duration)
        {
            time += Time.deltaTime;
            camera.orthographicSize += addSize * (Time.deltaTime / duration);

            DefenceMain.adjustCamera();
            yield return null;
        }
    }

    IEnumerator midZoomOutAuto (float duration)
    {
        float time = 0f;
        // The target is the midpoint of the size range; for example, min 4 and max 8 give 6.
        float addSize = ((DefenceBGControl.maxCameraSize - DefenceBGControl.minCameraSize) / 2 + DefenceBGControl.minCameraSize) - camera.orthographicSize;
        while (time < duration)
        {
            time += Time.deltaTime;
            camera.orthographicSize += addSize * (Time.deltaTime / duration);

            DefenceMain.adjustCamera();
            yield return null;
        }
    }

    IEnumerator autoZoomOutTo (float ratio, float duration)
    {
        float time = 0f;
        float sizeTo = ratio > 0f ? DefenceBGControl.maxCameraSize - (DefenceBGControl.minCameraSize / ratio) : DefenceBGControl.minCameraSize;

        float addSize = DefenceBGControl.maxCameraSize - camera.orthographicSize;

        while (time < duration)
        {
            time += Time.deltaTime;
            camera.orthographicSize += addSize * (Time.deltaTime / duration);

            DefenceMain.adjustCamera();
            yield return null;

        }
    }

    public void autoCameraMoveTo (Vector3 movePos, float duration)
    {
        StartCoroutine (cameraMoveAuto (movePos, 1f));
    }

    IEnumerator cameraMoveAuto (Vector3 movePos, float duration)
    {
        lockCamera();

        Vector3 v = camera.transform.position;

        // The offset is taken once at the start and applied linearly, so the camera ends near
        // movePos with the same small overshoot as the zoom loops.
        Vector3 diffPos = movePos - v;

        float time = 0f;

        while (time < duration)
        {
            time += Time.deltaTime;
            camera.transform.position += diffPos * (Time.deltaTime / duration);

            DefenceMain.adjustCamera();
            yield return null;
        }

        // The lock is released only after the loop, so Update keeps calling adjustCamera
        // throughout the move.
        unlockCamera();
    }

    public void initDefenceCameraMove ()
    {
        Vector3 v = DefenceMain.base1.castle.spineObject.transform.position;
        // The target keeps the castle's y and z, so the camera's depth becomes the castle's as
        // well. The 1.5 s move and the 0.5 s zoom run at the same time.
        v.x = -DefenceBGControl.maxCameraX;

        StartCoroutine (cameraMoveAuto (v, 1.5f));
        StartCoroutine (midZoomOutAuto (0.5f));
    }
}
