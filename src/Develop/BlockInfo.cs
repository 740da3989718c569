/*
 * Inspector button that logs the world position of every Block component under this object, one
 * list line per block.
 */
using System.Linq;

namespace UnityGame.Develop
{
    public class BlockInfo : UnityEngine.MonoBehaviour
    {
        [Button(nameof(Output), "出力")]
        public int OutputDummy;
        void Output()
        {
            var list = GetComponentsInChildren<App.Action.Object.Block>().ToList();
            var text = new System.Text.StringBuilder();
            list.ForEach(x =>
            {
                // Doubled braces print literal braces, giving lines such as "    - {x: 1, y: 0.5,
                // z: 0}".
                text.Append($"    - {{x: {x.transform.position.x}, y: {x.transform.position.y}, z: {x.transform.position.z}}}\n");
            });
            UnityEngine.Debug.Log(text);
        }
    }
}
