/*
 * Component with empty Start and Update.
 */
using UnityEngine;

public class Test_MemoryTools : MonoBehaviour
{
  void Start()
  {
    
  }
  
  void Update()
  {
    
  }
}
