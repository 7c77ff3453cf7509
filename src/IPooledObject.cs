/// <summary>
/// ObjectPooler calls OnObjectSpawn on a spawned object after placing it, so a reused object can
/// start afresh.
/// </summary>
public interface IPooledObject
{
    void OnObjectSpawn();
}
