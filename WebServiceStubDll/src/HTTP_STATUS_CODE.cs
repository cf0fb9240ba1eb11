namespace WebServiceStubDll
{
    // Result of a web service call: the HTTP status of the reply, 0 when no reply came,
    // the number at the end of the server's login failure code, or NO_SESSION when the call was not sent.
    public enum HTTP_STATUS_CODE
    {
        NO_SESSION = -1,            // No Session : not sent
        HTTP_OK = 200,
        HTTP_UNAUTHORIZED = 401,
        HTTP_NOT_FOUND = 404,
        HTTP_LOCKED = 423,          // Login : account locked (too many wrong passwords)
    }
}
