/*
 * Spawns NumberOfNPC text objects at the world origin when the scene starts, each showing a yellow
 * "@" at font size 96. SpawnType 0 uses a TextMeshPro component, and any other value uses the
 * legacy TextMesh with TheFont.
 */
using UnityEngine;
using TMPro;


namespace TMPro.Examples
{

    public class Benchmark03 : MonoBehaviour
    {

        public int SpawnType;
        public int NumberOfNPC = 12;
        public Font TheFont;



        void Awake()
        {
        }


        // Use this for initialization
        void Start()
        {
            // Every object is placed at the same origin point, so all of them overlap on screen.
            for (int i = 0; i < NumberOfNPC; i++)
            {
                if (SpawnType == 0)
                {
                    // TextMeshPro - Text
                    GameObject go = new GameObject();
                    go.transform.position = new Vector3(0, 0, 0);
                    TextMeshPro textMeshPro = go.AddComponent<TextMeshPro>();

                    textMeshPro.alignment = TextAlignmentOptions.Center;
                    textMeshPro.fontSize = 96;
                    textMeshPro.text = "@";
                    textMeshPro.color = new Color32(255, 255, 0, 255);
                }
                else
                {
                    // Text Mesh - Text
                    GameObject go = new GameObject();
                    go.transform.position = new Vector3(0, 0, 0);
                    TextMesh textMesh = go.AddComponent<TextMesh>();

                    // The renderer's shared material is set to the font's own material so the
                    // glyphs draw from that font's texture. TheFont must be assigned when
                    // SpawnType is not 0.
                    textMesh.GetComponent<Renderer>().sharedMaterial = TheFont.material;

                    textMesh.font = TheFont;
                    textMesh.anchor = TextAnchor.MiddleCenter;
                    textMesh.fontSize = 96;
                    textMesh.color = new Color32(255, 255, 0, 255);
                    textMesh.text = "@";
                }
            }

        }

    }
}
