/*
 * Declares read-only contracts for cloud document data: projects, hubs, folders, files and their
 * versions, with no implementation here. DocFolder and DocFile both extend DocItem, and DocProject
 * builds on DocFile, so a project exposes all file and item state too. DocFile and DocVersion
 * point at each other through Version and Document, so callers can move from a file to its version
 * and back.
 */
using Autodesk.ProcessPower.P360.Data;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;

namespace PnIDModeler
{
	public interface DocProjectInfo
    {
        string HostProjectId { get; }
        string PlantProjectId { get; }
        string Name { get; }
        string RootFolderUrn { get; }
    }

    public interface CloudDocItem
	{
        ProjectItemInfo ItemInfo { get; }
    }

	public interface DocItem
	{
		string Name { get; }
		bool IsCloaked { get; }
		bool IsLocked { get; }
		bool StorageDeleted { get; }
	}

	public interface DocFolder : DocItem
	{
		string Path { get; }
		string CreateUserName { get; }
		DateTime CreateDate { get; }
	}

	public interface DocVersion
	{
		string Name { get; }
		bool IsCloaked { get; }
		DateTime CreatedTime { get; }
		string CreatedBy { get; }
		string Comments { get; }
		DocFile Document { get; }
	}

	public interface DocFile : DocItem
	{
		bool CheckedOut { get; }
		string CheckOutMachine { get; }
		string CheckOutLocalSpec { get; }
		DateTime CheckedInTime { get; }
		string CheckedInBy { get; }
		string CheckedOutBy { get; }
		string Comments { get; }
		DateTime ModDate { get; }
		DocVersion Version { get; }
		string RevisionName { get; }
		long Size { get; }
	}

	public interface DocProject : DocFile, DocItem
	{
		DocFolder ProjectFolder { get; }
		/// <summary>
		/// Id is hidden from property grids and editor completion, which leaves ProjectId as the
		/// visible identifier.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		string Id { get; }
		string ProjectId { get; }
		/// <summary>
		/// This Name hides the one inherited from DocItem, so a call through a DocProject reference
		/// binds to this declaration.
		/// </summary>
		string Name { get; }
		string Description { get; }
		string GetProjectProperty(string propertName);
	}

	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface DocA360Project {
		
		string Name { get; }
		string Id { get; }
		string A360ProjectId { get; }
		string RootFolderUrn { get; }

		string HubId { get; }
		string HubName { get; }
		string HubEdition { get; }
	}

    public interface DocA360Hub
    {
        string A360HubId { get; }
        string Edition { get; }
		string Name { get; }
    }
}
