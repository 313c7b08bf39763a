/*
 * Declares generic delegates that return TResult and take either no argument or one argument of
 * type T.
 */
namespace MailChatControl
{
    public delegate TResult FuncDelegate<TResult>();

    public delegate TResult FuncDelegate<TResult, T>(T t);
}
