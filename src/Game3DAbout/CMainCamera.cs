/*
 * Drives the main gameplay camera: each OnLateUpdate call eases it toward a Player-tagged target
 * plus an offset, blends its field of view between a normal and a focused value, and adds a fading
 * random shake. Init must run first to register the static instance, fix the rotation and cache
 * the Camera. SetFieldOfView, Concentrate and SetCameraShakeParam only store values that the next
 * OnLateUpdate reads.
 */
using UnityEngine;
using Game3DAbout;

namespace Game3DAbout
{
    public class CMainCamera : MonoBehaviour
    {
        public const float s_NormalFieldOfView = 22f;
        public const float s_ConcentratedFieldOfView = 8f;

        public GameObject target;
        public Vector3 baseOffset;
        public Vector3 baseRotationEuler = Vector3.zero;
        Quaternion baseRotation = Quaternion.identity;
        public static CMainCamera instance = null;

        public float smoothing = 10f;
        public Vector3 followOffset
        {
            get { return baseOffset + focusOffset; }
        }

        /// <summary>
        /// Added to baseOffset in followOffset; the default puts the camera one unit lower than
        /// baseOffset alone would.
        /// </summary>
        public Vector3 focusOffset = new Vector3(0f, -1f, 0f);

        Vector3 originPos = Vector3.zero;
        float shakeAmount = 0.2f;
        float decreaseFactor = 3f;

        public void Init()
        {
            CMainCamera.instance = this;

            if (target == null)
            {
                target = GameObject.FindGameObjectWithTag("Player");
            }

            baseRotation = Quaternion.Euler(baseRotationEuler);
            // Rotation is set only here; OnLateUpdate moves the camera but never turns it.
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

            // A locked camera also skips the field-of-view blend and the shake below.
            if (bLockPos)
            {
                return;
            }

            float factor = 0f;
            // This is the fraction of the remaining gap covered this frame, e.g. 10 × 0.016 =
            // 0.16. Vector3.Lerp clamps values above 1, so a long frame snaps straight to the
            // goal.
            factor = smoothing * deltaTime;

            Vector3 pos = target.transform.position + followOffset;
            transform.position = Vector3.Lerp(transform.position, pos, factor);

            originPos = transform.localPosition;

            // Zero in either field means unset: the focused view falls back to 8, and the blend
            // rate falls back to the follow factor.
            float concentrateFOV = m_ConcentratedFieldOfView == 0f ? s_ConcentratedFieldOfView : m_ConcentratedFieldOfView;
            float realFactor = m_CameraFieldChangeRate == 0f ? factor : m_CameraFieldChangeRate * deltaTime;
            if (cmr)
            {
                cmr.fieldOfView = Mathf.Lerp(cmr.fieldOfView, this.m_Concentrated ? concentrateFOV : s_NormalFieldOfView, realFactor);
            }

            // shake falls by decreaseFactor per second, so 0.5 at factor 3 lasts about 0.17 s.
            // Each frame the camera sits at a random point within shakeAmount of the followed
            // position.
            if (shake > 0)
            {
                transform.localPosition = originPos + Random.insideUnitSphere * shakeAmount;
                shake -= decreaseFactor * deltaTime;
            }
            else
            {
                shake = 0.0f;
                transform.localPosition = originPos;
            }
        }

        public bool m_Concentrated = false;
        public float m_ConcentratedFieldOfView = 0;
        public float m_CameraFieldChangeRate = 0;
        public Camera cmr;
        Transform cmr_trans;

        float shake = 0f;

        public Quaternion GetCameraRotation()
        {
            // Keeps only the yaw, e.g. (30, 45, 0) becomes (0, 45, 0).
            return Quaternion.Euler(0, transform.rotation.eulerAngles.y, 0);
        }
        public bool bLockPos = false;
        public void LookAtImmediate(GameObject go)
        {
            target = go;
            transform.position = go.transform.position + followOffset;
        }

        public void SetFieldOfView(float value, float rate)
        {
            m_ConcentratedFieldOfView = value;
            m_CameraFieldChangeRate = rate;
        }

        public void SetCameraShakeParam(float _shake, float _shakeAmount, float _decreaseFactor)
        {
            shake = _shake;
            shakeAmount = _shakeAmount;
            decreaseFactor = _decreaseFactor;
        }

        public void Concentrate(bool value)
        {
            m_Concentrated = value;
            // Leaving focus drops any custom field of view, so the next Concentrate(true) uses the
            // default 8 unless SetFieldOfView runs again; the rate is kept.
            m_ConcentratedFieldOfView = value ? m_ConcentratedFieldOfView : 0;
        }
    }
}
