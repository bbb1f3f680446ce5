/*
 * Lazily creates one shared GXW3CallView. Its private constructor points lpbCallID at 32 bytes
 * from Module1.@new and then calls CoInitialize.
 */
namespace GXW3CallCliDll
{
    public class GXW3CallView
    {
        private static GXW3CallView instance;

        private unsafe byte* lpbCallID;

        public static GXW3CallView GetInstance()
        {
            if (null == instance)
            {
                instance = new GXW3CallView();
            }

            return instance;
        }

        private unsafe GXW3CallView()
        {
            lpbCallID = (byte*)Module1.@new(32);

            Module1.CoInitialize(0);
        }
    }
}
