/*
 * Finds the scroll view's content node under Viewport/Content on Awake, then reparents each added
 * item into it at unit scale.
 */
using UnityEngine;
using UnityEngine.Events;
public class RewardScrollView : MonoBehaviour
{
    
    private GameObject _content;

    void Awake()
    {
      
        _content = transform.FindChild("Viewport/Content").gameObject;
    }

    public void addContent(GameObject content)
    {

        Transform tf = content.transform;
        tf.SetParent(_content.transform);
        tf.localScale = Vector3.one;
    }

}
