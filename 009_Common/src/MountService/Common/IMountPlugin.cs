namespace MountService.Common
{
    /// <summary>
    /// Mount plugins also expose Name and TypeName through IPluginInfo.
    /// </summary>
    public interface IMountPlugin : IPluginInfo
    {
        /// <summary>
        /// 마지막으로 발생한 에러 메시지
        /// </summary>
        string LastError { get; }

        /// <summary>
        /// LastError is not cleared automatically, so it has to be cleared here before a new
        /// operation.
        /// </summary>
        void ClearLastError(); // 지워지지 않는 마지막 에러 메시지를 clear 하기 위한 함수

        /// <summary>
        /// 백업 이미지를 마운트 한다.
        /// </summary>
        /// <param name="info">마운트 대상 이미지의 정보</param>
        /// <param name="mountPaths">마운트 된 위치</param>
        bool MountPaths(MountInfo info, ref string[] mountPaths);

        /// <summary>
        /// 마운트 된 백업 이미지를 마운트 해제 한다.
        /// </summary>
        bool DisMount(string name);

        /// <summary>
        /// Dismounts every mount this plugin holds, not only one name.
        /// </summary>
        bool DisMountAll();

        /// <summary>
        /// 마운트 된 리스트가 있는지 확인한다.
        /// </summary>
        bool IsMount();

        /// <summary>
        /// 특정 마운트 ID가 있는지 확인한다.
        /// </summary>
        bool IsMount(string name);

        /// <summary>
        /// Plugin의 초기화를 수행하는 함수
        /// </summary>
        bool Initialize();

        /// <summary>
        /// 마운트 가능한 Mount Points 정보와 현재 실제 마운티 상태인 Mount Points 정보를 반환 한다.
        /// </summary>
        MountPoints GetMountPoints();
    }
}
