/*
 * Process-wide holder for one factory instance, which hands out shared folder and actions
 * repositories; each repository is created on first request and reused afterwards.
 */
using RenriZa.Repositories.Abstract;
using RenriZa.Repositories.Concrete;

namespace RenriZa.Repositories
{
    public class RepositoryFactory
    {
        static volatile object _syncRoot = new object();
        static RepositoryFactory _instance;
        IFoldersRepository _foldersRepository;
        IActionsRepository _actionsRepository;

        private RepositoryFactory()
        {
            
        }

        /// <summary>
        /// Double-checked creation: the outer test skips the lock once the instance exists, and the
        /// inner test stops a second instance when two threads both pass the outer test.
        /// </summary>
        public static RepositoryFactory GetInstance()
        {
            if (_instance == null)
            {
                lock (_syncRoot)
                    if (_instance == null)
                        _instance = new RepositoryFactory();
            }
            return _instance;
        }

        /// <summary>
        /// Built lazily under the same lock, so concurrent first calls share one repository.
        /// </summary>
        public IFoldersRepository FoldersRepository()
        {
            if(_foldersRepository==null)
                lock (_syncRoot)
                    if (_foldersRepository == null)
                        _foldersRepository = new ServiceFoldersRepository();
            return _foldersRepository;
        }

        /// <summary>
        /// Created on the first call; the same instance is returned afterwards.
        /// </summary>
        public IActionsRepository ActionsRepository()
        {
            if (_actionsRepository == null)
                _actionsRepository = new ActionsRepository();
            return _actionsRepository;
        }

        
    }
}
