/// <summary>
/// Pressing the mouse on this object sets the shared static flag principal.puedo_rotar to true.
/// </summary>
[System.Serializable]
public class mesa : UnityEngine.MonoBehaviour
{
    public UnityEngine.GameObject @object;

    public void OnMouseDown()
    {
        principal.puedo_rotar = true;
    }

    public void OnMouseUp()
    {
        if (principal.metido)
        {
        }
    }

    public void Main()
    {
    }

}
