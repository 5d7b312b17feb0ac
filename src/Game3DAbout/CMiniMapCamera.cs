/*
 * Keeps a minimap camera hovering above a Player-tagged target, easing toward it on each
 * OnLateUpdate call with the same smoothing as the main camera but without zoom or shake. Init
 * must run first: it registers the static instance and forces a straight-down view at a height of
 * 20, overriding inspector values.
 */
using UnityEngine;
using Game3DAbout;

namespace Game3DAbout
{
    public class CMiniMapCamera : MonoBehaviour
    {
        public GameObject target;
        public Vector3 baseOffset = new Vector3(0f, 20f, 0f);
        public Vector3 baseRotationEuler = Vector3.zero;
        Quaternion baseRotation = Quaternion.identity;
        public static CMiniMapCamera instance = null;

        public float smoothing = 10f;
        public Vector3 followOffset
        {
            get { return baseOffset; }
        }

        Vector3 originPos = Vector3.zero;

        public void Init()
        {
            CMiniMapCamera.instance = this;

            if (target == null)
            {
                target = GameObject.FindGameObjectWithTag("Player");
            }

            // Pitch 90 looks straight down; yaw -135 sets how the map is turned.
            baseRotationEuler = new Vector3(90f, -135f, 0);
            baseRotation = Quaternion.Euler(baseRotationEuler);

            baseOffset = new Vector3(0f, 20f, 0f);
            transform.rotation = baseRotation;

            cmr = GetComponent<Camera>();

            cmr_trans = cmr.transform;
        }

        public void OnLateUpdate(float deltaTime)
        {
            if (target == null)
            {
                target = GameObject.FindGameObjectWithTag("Player");
            }

            if (target == null)
            {
                return;
            }

            // bLockPos freezes the camera where it is until it is cleared.
            if (bLockPos)
            {
                return;
            }

            float factor = 0f;
            // For example, 10 × 0.016 = 0.16 of the remaining gap is covered per call;
            // Vector3.Lerp clamps anything past 1.
            factor = smoothing * deltaTime;

            Vector3 pos = target.transform.position + followOffset;
            transform.position = Vector3.Lerp(transform.position, pos, factor);

            originPos = transform.localPosition;

        }

        public Camera cmr;
        Transform cmr_trans;


        public Quaternion GetCameraRotation()
        {
            return Quaternion.Euler(0, transform.rotation.eulerAngles.y, 0);
        }
        public bool bLockPos = false;
        public void LookAtImmediate(GameObject go)
        {
            target = go;
            // Snaps without easing; later calls follow go.
            transform.position = go.transform.position + followOffset;
        }
    }
}
