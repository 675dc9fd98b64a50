namespace MountService.Common
{
    /// <summary>
    /// 애플리케이션의 모듈임을 정의하는 인터페이스
    /// </summary>
    public interface IAppModule
    {
        /// <summary>
        /// 모듈의 이름을 인터페이스로 지정하다.
        /// </summary>
        string Name
        {
            // Settable, so a module's name can be assigned after it is constructed.
            get;
            set;
        }

        /// <summary>
        /// 자기 자신의 PluginInfo 객체의 참조를 반환
        /// </summary>
        /// <returns>자기 자신 PluginInfo 객체의 참조</returns>
        IPluginInfo GetPluginInfo();

        /// <summary>
        /// Plugin 의 Enable, Disable 상태를 반환
        /// </summary>
        /// <returns>Plugin 사용 여부</returns>
        bool IsLoadable();
    }
}
