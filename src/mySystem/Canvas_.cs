/*
 * Unity component that extends Frame with a Graphics component and keyboard input. The Graphics
 * component is attached in Start, so getGraphics returns null until Start has run. Every frame,
 * Update turns Escape presses and releases into back-key events sent to the current app.
 * getKeypadState is polled on demand and packs the held keys into one int bit mask, with each bit
 * position taken from a Display key constant.
 */
using bririlin.unity.ui;
using android.view;
using UnityEngine;

namespace mySystem
{
namespace ui
{
    public class Canvas_ : Frame
    {
        /// <summary>
        /// Holds the Graphics component added in Start; it is null until then.
        /// </summary>
        public Graphics g_;

        public Canvas_()
        {
        }

        protected override void Start()
        {
            base.Start();
            g_ = gameObject.AddComponent<Graphics>();
        }

        protected virtual void Update()
        {
            // GetKeyDown and GetKeyUp are true only on the frame the state changes, so a press
            // sends one ACTION_DOWN and a release one ACTION_UP, not one per held frame; if both
            // happen in one frame, the else-if sends only the down event.
            if (UnityEngine.Input.GetKeyDown(KeyCode.Escape))
            {
                bririlin.unity.ui.IApplication.getCurrentApp().dispatchKeyEvent(new android.view.KeyEvent(android.view.KeyEvent.ACTION_DOWN, android.view.KeyEvent.KEYCODE_BACK));
            }
            else if (UnityEngine.Input.GetKeyUp(KeyCode.Escape))
            {
                bririlin.unity.ui.IApplication.getCurrentApp().dispatchKeyEvent(new android.view.KeyEvent(android.view.KeyEvent.ACTION_UP, android.view.KeyEvent.KEYCODE_BACK));
            }    
        }

        public Graphics getGraphics()
        {
            return g_;
        }

        public int getKeypadState()
        {
            // Each held key ORs in 1 << (constant & 0x1F); the mask keeps the shift between 0 and
            // 31 so it fits the 32-bit result, and constants that differ by 32 would share a bit.
            // With no keys held the result is 0.
            int keyState = 0;
            if (UnityEngine.Input.GetKey(KeyCode.Alpha0))
            {
                keyState |= 1 << (Display.KEY_0 & 0x1F);
            }
            if (UnityEngine.Input.GetKey(KeyCode.Alpha2))
            {
                keyState |= 1 << (Display.KEY_2 & 0x1F);
            }
            if (UnityEngine.Input.GetKey(KeyCode.Alpha4))
            {
                keyState |= 1 << (Display.KEY_4 & 0x1F);
            }
            if (UnityEngine.Input.GetKey(KeyCode.Alpha5))
            {
                keyState |= 1 << (Display.KEY_5 & 0x1F);
            }
            if (UnityEngine.Input.GetKey(KeyCode.Alpha6))
            {
                keyState |= 1 << (Display.KEY_6 & 0x1F);
            }
            if (UnityEngine.Input.GetKey(KeyCode.LeftArrow))
            {
                keyState |= 1 << (Display.KEY_LEFT & 0x1F);
            }
            if (UnityEngine.Input.GetKey(KeyCode.UpArrow))
            {
                keyState |= 1 << (Display.KEY_UP & 0x1F);
            }
            if (UnityEngine.Input.GetKey(KeyCode.RightArrow))
            {
                keyState |= 1 << (Display.KEY_RIGHT & 0x1F);
            }
            if (UnityEngine.Input.GetKey(KeyCode.DownArrow))
            {
                keyState |= 1 << (Display.KEY_DOWN & 0x1F);
            }
            if (UnityEngine.Input.GetKey(KeyCode.Return))
            {
                keyState |= 1 << (Display.KEY_SELECT & 0x1F);
            }
            if (UnityEngine.Input.GetKey(KeyCode.A))
            {
                keyState |= 1 << (Display.KEY_SOFT1 & 0x1F);
            }
            // S and Backspace set the same soft-key bit, so holding both still sets it once.
            if (UnityEngine.Input.GetKey(KeyCode.S) || UnityEngine.Input.GetKey(KeyCode.Backspace))
            {
                keyState |= 1 << (Display.KEY_SOFT2 & 0x1F);
            }
            // WindowsエディタでEscキーが押されたかを判定
            if (UnityEngine.Application.platform == RuntimePlatform.WindowsEditor && UnityEngine.Input.GetKey(KeyCode.Escape))
            {
                // Outside the Windows editor, Escape never sets this bit and is reported only
                // through the back-key events sent from Update.
                keyState |= 1 << (Display.KEY_BACK & 0x1F);
            }
            return keyState;
        }
    }
}
}
