/*
 * Declares a cache manager class whose only member is an empty constructor.
 */
namespace WiDataCache
{
    /// <summary>
    /// 缓存管理器
    /// </summary>
    class CacheManager
    {

        public CacheManager()
        {

        }

        
    }
}
