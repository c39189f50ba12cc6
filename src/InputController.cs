/*
 * Polls input each frame: Escape toggles between Active and Paused, and while the primary pointer
 * is held the player faces the on-screen joystick's direction and moves forward, at once on a
 * fresh press and then whenever the cooldown elapses. The pointer handlers share hasReleased and
 * nextActionTime, which Cooldown reads and resets. MoveForward, RotateBackward, RotateForward and
 * FlipHorizontally pass straight to CreatureAction for the same player.
 */
using UnityEngine;
using ControlFreak2;
using DoozyUI;

namespace SolveTec {
    [RequireComponent(typeof(Player))]
    public class InputController : MonoBehaviour {
        public AudioClip clickSFX;

        /// <summary>
        /// Edge detection: holding Escape toggles once, and the key must be let go before it
        /// toggles again.
        /// </summary>
        bool escapeReleased = true;

        public float cooldown = 0.15f;
        bool hasReleased = true;

        float nextActionTime;

        public TouchJoystick joystick;

        bool forwardReleased;
        bool switchReleased;

        public Player player;

        void OnEnable() {
            if (player == null) {
                player = GetComponent<Player>();
            }
        }

        void Start() {
            if (joystick == null) {
                joystick = FindObjectOfType<TouchJoystick>();
            }
        }

		void Update() {
            OnEscapeInput();
            OnJoystickInput();
		}

        public void OnEscapeInput() {
            if (CF2Input.GetKey(KeyCode.Escape)) {
                if (escapeReleased) {

                    escapeReleased = false;
                    // GameOver, LevelCompleted and any other state ignore Escape.
                    switch (GameManager.State) {
                        case GameState.GameOver:
                            break;
                        case GameState.Active:
                            GameManager.State = GameState.Paused;
                            break;
                        case GameState.Paused:
                            GameManager.State = GameState.Active;
                            break;
                        case GameState.LevelCompleted:
                            break;
                        default:
                            break;
                    }
                }
            }
            else {
                escapeReleased = true;
            }
        }

        /// <summary>
        /// Adds this frame's time on each call and allows an action if the pointer was released
        /// since the last one or the sum exceeds cooldown, resetting the sum; with cooldown 0.15 at
        /// 60 fps a held pointer moves on the press and then about every ninth or tenth frame.
        /// </summary>
        public bool Cooldown() {
            nextActionTime += Time.deltaTime;

            if (hasReleased || nextActionTime > cooldown) {
                nextActionTime = 0f;
                return true;
            }
            return false;
        }

        void OnTouchInput() {
		    if (CF2Input.touchCount > 0) {
                
                if (Cooldown()) {
                    // Cleared so later moves while the pointer stays held wait for the timer.
                    hasReleased = false;

                    InputRig.Touch touch = CF2Input.touches[0];

                    RotateTowards(touch.position);
                    CreatureAction.MoveForward(player,0f);
                }
            }
            else {
                hasReleased = true;
            }
        }

        void OnMouseInput() {
            if (CF2Input.GetMouseButton(0)) {
                RotateTowards(CF2Input.mousePosition);

                if (Cooldown()) {
                    hasReleased = false;

                    FixPlayerRotation();
                    CreatureAction.MoveForward(player,0f);
                }
            }
            else {
                hasReleased = true;
            }
        }

        void OnJoystickInput() {
            if (CF2Input.GetMouseButton(0)) {
                // The held pointer only gates the move; the facing comes from the joystick's
                // direction vector.
                player.cTransform.rotation = Quaternion.Euler(0f, 0f, Angle(joystick.GetVector()));

                if (Cooldown()) {
                    hasReleased = false;

                    FixPlayerRotation();
                    CreatureAction.MoveForward(player,0f);
                }
            }
            else {
                hasReleased = true;
            }
        }


        /// <summary>
        /// Returns the atan2 angle in degrees, adding 360 when x is negative: (-1,-1) gives 225
        /// instead of -135, and (-1,1) gives 495, which Euler treats like 135.
        /// </summary>
        float Angle(Vector2 vector) {
            if (vector.x < 0f)
                return 360f - (Mathf.Atan2(vector.y, vector.x) * Mathf.Rad2Deg * -1f);
            else
                return Mathf.Atan2(vector.y, vector.x) * Mathf.Rad2Deg;
        }

        /// <summary>
        /// Turns the player's position into screen pixels so it can be compared with a screen-space
        /// pointer position, then faces the player along the difference.
        /// </summary>
        void RotateTowards(Vector3 position) {


            // direction of fin to mouse
            var screenPoint = Camera.main.WorldToScreenPoint(player.cTransform.localPosition);
            var direction = new Vector2(position.x - screenPoint.x, position.y - screenPoint.y);
            
            var angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;

            player.cTransform.rotation = Quaternion.Euler(0f, 0f, angle);
        }

        public void FixPlayerRotation() {
            // A positive dot product with down means the player's up points downward, as after a
            // 180 degree turn, so the y scale is made negative to keep the sprite upright;
            // pointing upward restores a positive y, and an exactly sideways up leaves the scale
            // as it is.
            if (Vector3.Dot(player.cTransform.up, Vector3.down) > 0) {
                if (player.cTransform.localScale.y > 0) {
                    player.cTransform.localScale = new Vector3(player.cTransform.localScale.x, Mathf.Abs(player.cTransform.localScale.y)*-1, player.cTransform.localScale.z);
                }
            }
            else if (Vector3.Dot(player.cTransform.up, Vector3.up) > 0) {
                if (player.cTransform.localScale.y < 0) {
                    player.cTransform.localScale = new Vector3(player.cTransform.localScale.x, Mathf.Abs(player.cTransform.localScale.y)*1, player.cTransform.localScale.z);
                }
            }
        }

        public void MoveForward() {
            CreatureAction.MoveForward(player,0f);
        }

        public void RotateBackward() {
            CreatureAction.RotateBackward(player);
        }

        public void RotateForward() {
            CreatureAction.RotateForward(player);
        }

        public void FlipHorizontally() {
            CreatureAction.FlipHorizontally(player);
        }
    }
}
