using UnityEngine;
using DG.Tweening;

//~~~~ 滑入的砖块 ~~~~//
public class Brick : MonoBehaviour
{
    public enum BrickState
    {
        oneMove,
        move,
        stop,
    }

    public BrickState brickState;
    public Tween tween;

    int dir;
    bool landed;

	/// 初始化
	/// @dir 1 从左边进入, 0 从右边进入
	/// @floor 层数, 砖块在 floor - 1 的高度
	/// @mode 0 滑入, 1 冲刺时直接放好
    public void Init(int dir, int floor, float duration, int mode, float speed)
    {
        this.dir = dir;
        transform.position = new Vector3(dir == 1 ? -7 : 7, floor - 1, 0);
        if (mode == 1)
        {
            transform.position = new Vector3(0, floor - 1, 0);
            brickState = BrickState.oneMove;
            return;
        }
        brickState = BrickState.move;
        tween = transform.DOMoveX(0, duration / speed).OnComplete(() =>
        {
            brickState = BrickState.stop;
        });
    }

    void OnCollisionEnter(Collision coll)
    {
        Player player = coll.gameObject.GetComponent<Player>();
        if (player == null || player.BisDead)
        {
            return;
        }
        // The player is on top when this brick's normal points down.
        if (coll.contacts[0].normal.y < 0)
        {
            player.JumpEnd();
            if (!landed)
            {
                landed = true;
                tween.Kill();
                brickState = BrickState.stop;
                BattleScene battle = BattleScene.GetInstance();
                battle.SucceedTouch(transform);
                battle.CameraMove(1, 0.5f);
                battle.PlayBrick();
            }
        }
        else if (brickState == BrickState.move)
        {
            player.Die(dir);
            // The player lives only when the shield took this hit, and Die drops the same floor again.
            if (!player.BisDead)
            {
                Destroy(gameObject);
            }
        }
    }
}
