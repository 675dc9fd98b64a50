/// <summary>
/// Plugin를 제어하기 위해 반드시 구현해야 하는 인터페이스
/// </summary>
public interface IPluginInfo
{
    /// <summary>
    /// Plugin의 이름을 얻어오는 메서드
    /// </summary>
    /// <returns>Plugin의 이름</returns>
    string Name { get;}

    /// <summary>
    /// Plugin에 구현된 인터페이스의 네임 스페이스와 인터페이스명을 얻오는 메서드
    /// </summary>
    string TypeName { get;} 
}
