/*
 * Contract for reading a user's folder tree below a given path and for testing whether an entity
 * is a folder.
 */
using RenriZa.Repositories.Concrete;
using System;
using System.Collections.Generic;
using DecisionsFramework.ServiceLayer.Utilities;


namespace RenriZa.Repositories.Abstract
{
    public interface IFoldersRepository
    {
        List<FolderWrapper> GetFolderTree(AbstractUserContext context, string currentPath);
        bool IsTheEntityIsFolder(AbstractUserContext context, String entityId);
    }
}
