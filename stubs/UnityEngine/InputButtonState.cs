// Part of the stand-in for the Unity engine: the held/down/up state of one key or mouse button, as the
// host sets it between frames and as Input reads it during a frame.
namespace UnityEngine {
	internal sealed class InputButtonState {
		// what the host asked for, applied at the start of the next frame
		private bool m_target;
		private bool m_pendingDown;
		private bool m_pendingUp;
		private bool m_releaseAfterNextFrame;
		// what the current frame sees
		internal bool held;
		internal bool down;
		internal bool up;

		internal void Set(bool isDown) {
			if (isDown && !m_target) m_pendingDown = true;
			if (!isDown && m_target) m_pendingUp = true;
			m_target = isDown;
		}

		// pressed in the next frame, released in the frame after
		internal void Tap() {
			Set(true);
			m_releaseAfterNextFrame = true;
		}

		internal void Advance() {
			down = m_pendingDown;
			up = m_pendingUp;
			held = m_target;
			m_pendingDown = false;
			m_pendingUp = false;
			if (m_releaseAfterNextFrame) {
				m_releaseAfterNextFrame = false;
				Set(false);
			}
		}
	}
}
