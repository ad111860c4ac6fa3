namespace Allavik
{
    /// <summary>
    /// 이름을 가진 개체를 표현합니다.
    /// </summary>
    public interface INamed
    {
        /// <summary>
        /// 개체의 이름을 가져옵니다.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// 개체의 표시 이름을 가져옵니다.
        /// </summary>
        string DisplayName { get; }
    }
}
