/// <summary>
/// On mouse press, messages the GameObject named "Main Camera" and clears principal.puedo_rotar,
/// which mesa sets.
/// </summary>
[System.Serializable]
public class mitile : UnityEngine.MonoBehaviour
{
    public int num;
    public int f;
    public bool clicable;
    public UnityEngine.GameObject @object;

    public void Start()
    {
        @object = UnityEngine.GameObject.Find("Main Camera");
    }

    public void OnMouseDown()
    {
        // The camera receives gosaca only while principal.metido is true.
        if (principal.metido)
            @object.SendMessage("gosaca");
        principal.puedo_rotar = false;
        // Only tiles marked clicable pass their f value to selecciona.
        if (clicable)
            @object.SendMessage("selecciona", f);
    }

    public void Main()
    {
    }

}
