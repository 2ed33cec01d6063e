/*
 * Runs a one-shot camera presentation: it turns off the Cinemachine camera object, sweeps the main
 * camera from a left start to a left end, pauses, jumps to a right start and sweeps to a right
 * end, pauses again, then turns Cinemachine back on. StartPresentation ignores calls while a run
 * is in progress, because the coroutine handle is cleared only at the end of Presentation.
 */
using System.Collections;
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public GameObject cinemachineCameraGO;
    public Transform mainCameraTF;

    public Vector3 leftStartPos;
    public Vector3 leftEndPos;

    public Vector3 rightStartPos;
    public Vector3 rightEndPos;

    public float moveDuration;
    public float pauseDuration;

    private Coroutine presentationCoroutine;
    private bool isCameraMoving = false;

    public void StartPresentation()
    {
        if (presentationCoroutine != null)
        {
            return;
        }

        presentationCoroutine = StartCoroutine(Presentation());
    }

    private IEnumerator Presentation()
    {
        // Disable Cinemachine
        cinemachineCameraGO.SetActive(false);
        isCameraMoving = true;

        // LEFT
        mainCameraTF.position = leftStartPos;
        yield return MoveTo(leftEndPos);
        yield return new WaitForSeconds(pauseDuration);

        // RIGHT
        mainCameraTF.position = rightStartPos;
        yield return MoveTo(rightEndPos);
        yield return new WaitForSeconds(pauseDuration);

        // Reset camera
        ResetCamera();
        presentationCoroutine = null;
    }

    private IEnumerator MoveTo(Vector3 targetPos)
    {
        Vector3 startPos = mainCameraTF.position;
        float timer = 0f;

        // t reaches or passes 1 on the last frame, and the assignment after the loop snaps the
        // camera exactly to the target; with a moveDuration of 0 or less the loop is skipped and
        // the camera jumps straight there.
        while (timer < moveDuration)
        {
            timer += Time.deltaTime;
            float t = timer / moveDuration;
            mainCameraTF.position = Vector3.Lerp(startPos, targetPos, t);
            yield return null;
        }

        mainCameraTF.position = targetPos;
    }

    private void ResetCamera()
    {
        cinemachineCameraGO.SetActive(true);

        isCameraMoving = false;
    }
}
