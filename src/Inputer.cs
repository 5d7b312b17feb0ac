/*
 * Each frame, turns the virtual joystick offset into movement of the main player, calling Move
 * while the stick is off centre and StopMove once when it returns to centre.
 */
using UnityEngine;
using Game3DAbout;
public class Inputer
{
    private static Inputer s_instance = null;
    private C3DCharacter m_player = null;
    public JoyStickBackground m_joyStick = null;
    public Inputer()
    {

    }
    public static Inputer Instance
    {
        get
        {            
            if (s_instance == null)
            {
                s_instance = new Inputer();
            }
            return s_instance;
        }
    }
    public void OnUpdate()
    {
        m_player = MainPlayerController.Instance.GetChar();
        if (m_player == null)
        {
			return;
        }
		// Read before moveOffsetUpdate resets isMoving, so StopMove is called only on the frame
		// where movement ends, not on every idle frame.
		bool prevIsMoving = isMoving;
		Vector3 offset = moveOffsetUpdate();
		if( isMoving )
		{
			MainPlayerController.Instance.Move(offset);
		}else if( prevIsMoving )
		{
			MainPlayerController.Instance.StopMove();
		}
    }
	bool isMoving;
    private Vector3 moveOffsetUpdate()
    {
		isMoving = false;
        Vector3 moveOffset = Vector3.zero;

        //m_joyStick是虚拟摇杆
        if (m_joyStick != null)
        {
            moveOffset = m_joyStick.OffsetFromOrigin;
            if (moveOffset != Vector3.zero)
            {
                // Maps the stick's 2D y onto world z on the ground plane, e.g. (0.5, 0.8, 0)
                // becomes (0.5, 0, 0.8).
                moveOffset.z = moveOffset.y;
                moveOffset.y = 0;
                isMoving = true;
                return moveOffset;
            }
        }
		return moveOffset;
    }
}
