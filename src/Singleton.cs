using UnityEngine;

//单例，不使用Mono，直接C#泛型继承 new T 时，自身的构造函数中就返回了引用 -- 可以理解为 T._Instance = new T(); 
public abstract class Singleton<T> where T : class, new()
{
	protected Singleton() { }
	//new ：强调访问无参数的构造函数. ：只有 new 限制类型参数必须具有无参数的构造函数。当与其他约束一起使用时，new() 约束必须最后指定。
	private static readonly T _instance = new T();

	/// <summary>
	/// The instance is built by the static initializer when the type is first used, so this getter
	/// never returns null.
	/// </summary>
	public static T instance
	{
		get
		{
			return _instance;
		}
	}

}
