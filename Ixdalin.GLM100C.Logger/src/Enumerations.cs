namespace Ixdalin.GLM100C.Logger
{
    /// <summary>
    /// Describes Application-Event
    /// </summary>
    public enum AppEventType
    {
        Begin = 1,
        End,
        Exception,
        // The names each part of the program logs under stand for the same three events.
        Entry = Begin, ENTRY = Begin, Start = Begin, START = Begin, Enter = Begin, ENTERED = Begin, EventStart = Begin,
        FunctionStart = Begin, METHODENTER = Begin, MethodIn = Begin, OnMethodEntry = Begin, TraceEntry = Begin, AppStarted = Begin,
        Exit = End, EXIT = End, END = End, EXITED = End, EventComplete = End, FunctionEnd = End, METHODEXIT = End,
        MethodOut = End, OnMethodExit = End, TraceExit = End, AppEnded = End,
        Error = Exception, ERROR = Exception, EXCEPTION = Exception, ExceptionOccurred = Exception, OnExceptionError = Exception,
        Info, Info_Verbose = Info, Description = Info
    };

    /// <summary>
    /// Describes Type of Communication
    /// </summary>
    public enum CommunicationOperations
    {
        Request = 1,
        Response,
        WRITE = Request,
        READ = Response
    };
}
