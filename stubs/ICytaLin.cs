// Stand-in for the outside library CytaLin.Commons, which can't be had: the logger interface that
// the caller hands in, with the members the library calls.
using System;

namespace CytaLin.Commons.Interfaces
{
    public interface ICytaLin
    {
        void Info(string message);
        void Info(string message, Exception exception);
        void Warn(string message);
        void Debug(string message);
        void Debug(Exception exception);
        void Debug(string message, Exception exception);
        void Error(string message);
        void Error(Exception exception);
        void Error(string message, Exception exception);
    }
}
