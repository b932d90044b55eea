/*
 * Process-wide singleton handing out the folders and actions repositories; each repository is
 * created on its first request and then reused by every caller.
 */
using Decisions.IPhoneWebApp.AppCode.Abstract;
using Decisions.IPhoneWebApp.AppCode.Concrete;

namespace Decisions.IPhoneWebApp
{
	public class RepositoryFactory
	{
		private static RepositoryFactory _instance;
		private static volatile object _syncRoot = new object();

		private RepositoryFactory() { }

		public static RepositoryFactory GetInstance()
		{
			// Double-checked locking: the lock is taken only while no instance exists, and the
			// second check stops two waiting threads from each creating one.
			if (_instance == null)
			{
				lock (_syncRoot)
				{
					if (_instance == null)
						_instance = new RepositoryFactory();
				}
			}
			return _instance;
		}

		private IFoldersRepository _foldersRepository;

		public IFoldersRepository FoldersRepository()
		{
			if (_foldersRepository == null)
				_foldersRepository = new ServiceFoldersRepository();
			return _foldersRepository;
		}
    
		private IActionsRepository _actionsRepository;
		public IActionsRepository ActionsRepository()
		{
			if (_actionsRepository == null)
				_actionsRepository = new ActionsRepository();
			return _actionsRepository;
		}

	}
}
