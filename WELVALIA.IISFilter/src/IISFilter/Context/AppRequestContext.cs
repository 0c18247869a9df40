/*
 * Wraps one request's HttpContext for the handlers. The app-relative path, the user and the user
 * key are each worked out on first read and cached on the instance.
 * BaseEnvironment.CreateRequestContext builds a new instance on each call, so cached values never
 * carry over between requests.
 */
using WELVALIA.ExternalComponentCommon;
using WELVALIA.IISFilter.Identity;
using System.Web;
using System.Web.SessionState;

namespace WELVALIA.IISFilter.Context
{
	public class AppRequestContext : IRequestContext
	{
		private readonly IIdentityExtractor _identityExtractor;
		private readonly HttpContext _context;

		private UserAndRealm _user;
		/// <summary>
		/// This is a flag rather than a null test, so a null result is cached too and ExtractUser
		/// runs at most once per instance.
		/// </summary>
		private bool _userExtracted;

		private string _userKey;
		private bool _userKeyExtracted;

		private string _relativePath;

		public AppRequestContext(HttpContext context, 
			IIdentityExtractor identityExtractor)
		{
			_identityExtractor = identityExtractor;
			_context = context;
		}

		public HttpRequest Request
		{
			get { return _context.Request; }
		}

		public HttpResponse Response
		{
			get { return _context.Response; }
		}

		public HttpSessionState Session
		{
			get { return _context.Session; }
		}

		public string RelativePath
		{
			get { return _relativePath ?? (_relativePath = VirtualPathUtility.ToAppRelative(Request.FilePath)); }
		}

		public UserAndRealm User
		{
			get
			{
				if (!_userExtracted)
				{
					_user = _identityExtractor.ExtractUser(_context);
					_userExtracted = true;
				}

				return _user;
			}
		}

		public string UserKey
		{
			get
			{
				if (!_userKeyExtracted)
				{
					_userKey = _identityExtractor.ExtractUserKey(_context);
					_userKeyExtracted = true;
				}

				return _userKey;
			}
		}
	}
}
