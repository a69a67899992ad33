// Stand-in for the Foxit PDF SDK's foxit.common.ErrorCode: result of loading a document.
namespace foxit.common
{
    public enum ErrorCode
    {
        e_ErrSuccess = 0,
        e_ErrFile = 1,
        e_ErrFormat = 2,
        e_ErrPassword = 3,
    }
}
