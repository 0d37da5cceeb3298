/*
 * Exception tagged with an ErrorCode and a project name. The constructor is private, so instances
 * come only from the two Create overloads, and the shorter one passes a null message.
 */
using System;

namespace PnIDModeler
{
    public class PlantProjectException: Exception
    {
        /// <summary>
        /// The error code is fixed once created, while the project name can still be changed by
        /// callers.
        /// </summary>
        public ErrorCode Error { get; private set; }
        public string A360PrjName { get; set; }
        private PlantProjectException(ErrorCode error, string a360prjname, string message) : base(message)
        {
            Error = error;
            A360PrjName = a360prjname;
        }

        public static PlantProjectException Create(ErrorCode error, string a360PrjName)
        {
            return new PlantProjectException(error, a360PrjName, null);
        }

        public static PlantProjectException Create(ErrorCode error, string a360PrjName, string message)
        {
            return new PlantProjectException(error, a360PrjName, message);
        }
    }
}
