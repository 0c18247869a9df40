/*
 * Holds an id, an optional time and a required expiry time as plain public fields.
 */
using System;

namespace WELVALIA.Core.Services.Security
{
    public class JWTInstance
    {
        public string id;
        public DateTime? time;
        public DateTime expTime;
    }
}
