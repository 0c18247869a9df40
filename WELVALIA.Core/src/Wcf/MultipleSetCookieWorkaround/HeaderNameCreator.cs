/*
 * Lets a WCF reply carry several Set-Cookie headers when each one has been stored under a distinct
 * name made of "set-cookie-" plus a suffix, as built by CreateTemporarySetCookieHeaderName. Before
 * the reply is sent, the inspector either renames those headers in place, when the runtime's
 * response property has no traditionalProperty field, or swaps that object's private headers field
 * for a wrapper. The wrapper forwards every operation to the original collection but reports each
 * suffixed key as plain "set-cookie" in AllKeys and Keys. It builds those keys in a
 * reference-compared NameValueCollection, so the repeated name is not merged into one entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;

namespace WELVALIA.Core.Wcf.MultipleSetCookieWorkaround {
    static class HeaderNameCreator {
        /// <summary>
        /// The suffix must differ for each cookie: for example, suffix "a" gives "set-cookie-a", a
        /// key that WebHeaderCollection keeps apart from other cookies. The prefix must match the
        /// one the wrapper and the inspector look for.
        /// </summary>
        internal static string CreateTemporarySetCookieHeaderName(string temporarySuffix) {
            return "set-cookie-" + temporarySuffix;
        }
    }

    class WebHeaderCollection_SetCookieTransform : WebHeaderCollection {
        private WebHeaderCollection orig;
        public WebHeaderCollection_SetCookieTransform( WebHeaderCollection orig ) {
            this.orig = orig;
        }
        public override string[] AllKeys {
            get { 
                // Only the names change, one for one, so the array length still equals Count.
                return orig.AllKeys.Select( x => { return ( x.StartsWith( "set-cookie-" ) ) ? "set-cookie" : x; } ).ToArray();
            }
        }
        public override int Count {
            get {
                return orig.Count;
            }
        }
        public override System.Collections.Specialized.NameObjectCollectionBase.KeysCollection Keys {
            get {
                var keys = orig.Keys;
                var corrected = CreateNVC_AllowingMultipleSameKeys();
                // Each key is added with an empty value, since only the Keys of the new collection
                // are returned. Two suffixed headers yield two "set-cookie" entries because each
                // gets its own string copy.
                foreach( string key in keys ) {
                    string corrected_key;
                    if( key.StartsWith( "set-cookie-") ) {
                        corrected_key = CopyStringToEnsureSeparateReference( "set-cookie" );
                    } else {
                        corrected_key = key;
                    }
                    corrected.Add( corrected_key, "" );
                }
                return corrected.Keys;
            }
        }

        // NameValueCollection requires the key and the value are the same reference.
        // Comparing references of the argument and the literal works, but the key in the WebHeaderCollection
        //   does not seem to be a reference to the same string literal.
        // Copying the string solves the problem.
        private static System.Collections.Specialized.NameValueCollection CreateNVC_AllowingMultipleSameKeys() {
            return new System.Collections.Specialized.NameValueCollection( ObjectReferenceEqualityComparer.Default );
        }
        private string CopyStringToEnsureSeparateReference( string orig ) {
            // Building a string from a char array allocates a fresh instance, unlike the literal,
            // which is interned and shared.
            return new string( orig.ToCharArray() );
        }

        // delegators:
        public override void Add( string name, string value ) {
            // Writes go to the original collection, so values stay under their suffixed names;
            // only the key listings are renamed.
            orig.Add( name, value );
        }
        public override void Clear() {
            orig.Clear();
        }
        public override string Get( int index ) {
            return orig.Get( index );
        }
        public override string Get( string name ) {
            return orig.Get( name );
        }
        public override System.Collections.IEnumerator GetEnumerator() {
            return orig.GetEnumerator();
        }
        public override string GetKey( int index ) {
            return orig.GetKey( index );
        }
        public override void GetObjectData( System.Runtime.Serialization.SerializationInfo serializationInfo, System.Runtime.Serialization.StreamingContext streamingContext ) {
            orig.GetObjectData( serializationInfo, streamingContext );
        }
        public override string[] GetValues( int index ) {
            return orig.GetValues( index );
        }
        public override string[] GetValues( string header ) {
            return orig.GetValues( header );
        }
        public override void OnDeserialization( object sender ) {
            orig.OnDeserialization( sender );
        }
        public override void Remove( string name ) {
            orig.Remove( name );
        }
        public override void Set( string name, string value ) {
            orig.Set( name, value );
        }
    }

    public class MultipleSetCookieWorkaroundInspector : IDispatchMessageInspector {
        /// <summary>
        /// Returns null as correlation state; BeforeSendReply does not read it.
        /// </summary>
        public object AfterReceiveRequest( ref Message request, IClientChannel channel, System.ServiceModel.InstanceContext instanceContext ) {
            //no operation, only implement the interface
            return null;
        }
        public void BeforeSendReply( ref Message reply, object correlationState ) {
            // The as cast leaves null when the property is missing or of another type, and the
            // reply is then sent unchanged.
            HttpResponseMessageProperty httpResponse = reply.Properties.ContainsKey( "httpResponse" ) ? reply.Properties["httpResponse"] as HttpResponseMessageProperty : null;
            if( httpResponse == null ) {
                return;
            }

            // reply.Properties["httpResponse"] is a HttpResponseMessageProperty object
            var httpObj = reply.Properties["httpResponse"];
            // Hacky way to get object
            var traditionalField = httpObj.GetType().GetField( "traditionalProperty", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance );
            if( traditionalField == null ) {
                // Mono writes every value of a header on its own line, so the headers only need
                // their real name.
                foreach( var key in httpResponse.Headers.AllKeys.Where( x => x.StartsWith( "set-cookie-" ) ).ToList() ) {
                    var value = httpResponse.Headers[key];
                    httpResponse.Headers.Remove( key );
                    httpResponse.Headers.Add( MultipleSetCookieWorkaroundConstants.SetCookieHeaderName, value );
                }
                return;
            }
            // This object holds the private headers field that is replaced below.
            var traditionalObj = traditionalField.GetValue( httpObj );

            // replacing headers collection with our own
            var headers = traditionalObj.GetType().GetField( "headers", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic );
            var origHeaders = headers.GetValue( traditionalObj );
            // From here on, any reader of that field sees the wrapper's renamed keys, while the
            // values stay in the original collection.
            headers.SetValue( traditionalObj, new WebHeaderCollection_SetCookieTransform( origHeaders as WebHeaderCollection ) );
        }
    }
}
