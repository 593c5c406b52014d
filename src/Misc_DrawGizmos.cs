using UnityEngine;

// Token: 0x0200016E RID: 366
public class Misc_DrawGizmos : MonoBehaviour
{
    // Token: 0x06000691 RID: 1681 RVA: 0x00056166 File Offset: 0x00054566
    private void Start()
    {
    }

    // Token: 0x06000692 RID: 1682 RVA: 0x00056168 File Offset: 0x00054568
    private void Update()
    {
    }
}
