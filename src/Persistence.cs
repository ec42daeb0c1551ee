/// <summary>
/// The save system's calls: Save and Load with data of type T, and PostLoad once everything is loaded.
/// </summary>
public interface IPersistentBehaviourBase<T>
{
	void Save(T data);
}

public interface IPersistentBehaviour<T> : IPersistentBehaviourBase<T>
{
	void Load(T data);
}

public interface IPersistentBehaviourPostLoad
{
	void PostLoad();
}
