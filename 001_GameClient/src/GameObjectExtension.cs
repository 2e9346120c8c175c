/*
 * Extension that returns a GameObject's existing component of type T, adding a new one only when
 * GetComponent finds none.
 */
using UnityEngine;


public static class GameObjectExtension
{
    /// <summary>
    /// 优化代码，用泛型来封装一个静态方法
    /// 为游戏物体添加组件  如果没有则添加这个组件
    /// </summary>
    public static T GetOrAddComponent<T>(this GameObject g)where T : Component
    {
        T component = g.GetComponent<T>();

        if (component == null)
        {
            component = g.AddComponent<T>();
        }
        return component;
    }


}
