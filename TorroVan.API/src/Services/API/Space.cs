/*
 * Wraps the database space endpoints as static calls on a Connection, with messages typed as
 * chunks. All routes sit under /database/code({database})/space. Reads use SendGet and changes use
 * SendPost or SendDelete, with placeholder names paired by position with their message values. The
 * check report has two forms on the same URL: a GET that returns the report bytes, which
 * GenerateCheckReportDirectlyToFile saves locally, and a POST that returns an MCode instead.
 */
namespace TorroVan.Services.API {

///
public class Space {
  /// <summary>
  /// The private constructor prevents instances; all members are static.
  /// </summary>
  private Space () {}
  ///
  public static void Create (TorroVan.Messages.MChunkCreateData chunkData_, TorroVan.LowLevel.Connection connection_) {
    // Unlike ScheduledJob.Create, the reply here is discarded, so the caller gets nothing back.
    connection_.SendPost<object>(
      "/database/code({database})/space",
      new string[] {},
      new TorroVan.LowLevel.IMessage[] {}, chunkData_);
  }

  ///
  public static System.Collections.Generic.IList<TorroVan.Messages.MChunkInfo> Search (TorroVan.Messages.MChunkSearchCriteria criteria_, TorroVan.LowLevel.Connection connection_) {
    // The format value "info" selects the info list, and criteria_ is sent as the second query
    // parameter.
    return connection_.SendGet<System.Collections.Generic.IList<TorroVan.Messages.MChunkInfo>>(
      "/database/code({database})/space",
      new string[] {},
      new TorroVan.LowLevel.IMessage[] {},
      new string[] { "format", "criteria" },
      new TorroVan.LowLevel.IMessage[] { new TorroVan.Messages.MCode( "info" ), criteria_ });
  }
  ///
  public static TorroVan.Messages.MChunkInfo Load (TorroVan.Messages.MCode space_, TorroVan.LowLevel.Connection connection_) {
    // The name "space" pairs with space_ to fill {space} in the item URL.
    return connection_.SendGet<TorroVan.Messages.MChunkInfo>(
      "/database/code({database})/space/code({space})",
      new string[] { "space" },
      new TorroVan.LowLevel.IMessage[] { space_ },
      new string[] {},
      new TorroVan.LowLevel.IMessage[] {});
  }

  ///
  public static void Update (TorroVan.Messages.MCode space_, TorroVan.Messages.MChunkData chunkData_, TorroVan.LowLevel.Connection connection_) {
    // Update posts MChunkData, while Create posts MChunkCreateData; each goes as the request body.
    connection_.SendPost<object>(
      "/database/code({database})/space/code({space})",
      new string[] { "space" },
      new TorroVan.LowLevel.IMessage[] { space_ }, chunkData_);
  }
  ///
  public static void Desactivate (TorroVan.Messages.MCode space_, TorroVan.LowLevel.Connection connection_) {
    // Desactivate and Reactivate differ only in their last path segment, and both post a null
    // body.
    connection_.SendPost<object>(
      "/database/code({database})/space/code({space})/desactivate",
      new string[] { "space" },
      new TorroVan.LowLevel.IMessage[] { space_ }, null);
  }
  ///
  public static void Reactivate (TorroVan.Messages.MCode space_, TorroVan.LowLevel.Connection connection_) {
    connection_.SendPost<object>(
      "/database/code({database})/space/code({space})/reactivate",
      new string[] { "space" },
      new TorroVan.LowLevel.IMessage[] { space_ }, null);
  }
  ///
  public static TorroVan.Types.BinaryData GenerateCheckReportDirectly (TorroVan.Messages.MCode space_, TorroVan.Messages.MBool advanced_, TorroVan.LowLevel.Connection connection_) {
    // advanced_ goes as the "advanced" query parameter on a GET, and the reply comes back as
    // disposable BinaryData that the caller must dispose.
    return connection_.SendGet<TorroVan.Types.BinaryData>(
      "/database/code({database})/space/code({space})/checkreport",
      new string[] { "space" },
      new TorroVan.LowLevel.IMessage[] { space_ },
      new string[] { "advanced" },
      new TorroVan.LowLevel.IMessage[] { advanced_ });
  }

  ///
  public static void GenerateCheckReportDirectlyToFile (TorroVan.Messages.MCode space_, TorroVan.Messages.MBool advanced_, TorroVan.Messages.MString destinationFile_, TorroVan.LowLevel.Connection connection_) {
    // The name is validated before any request, so a null, empty or whitespace-only path throws
    // ArgumentException without contacting the server.
    if (destinationFile_ == null || string.IsNullOrWhiteSpace( destinationFile_.Value )) {
      throw new System.ArgumentException( "Destination file name is null or empty", "destinationFile_" );
    }

    // The using block disposes the report data even if directory creation or the copy throws.
    using (TorroVan.Types.BinaryData bin = GenerateCheckReportDirectly( space_, advanced_, connection_ )) {
      // For "reports/space.txt" this yields "reports"; for a bare file name it yields an empty
      // string, and no directory is created.
      string parentDirectory = System.IO.Path.GetDirectoryName( destinationFile_.Value );
      if (!string.IsNullOrEmpty( parentDirectory ) && !System.IO.Directory.Exists( parentDirectory )) {
        System.IO.Directory.CreateDirectory( parentDirectory );
      }

      // The destination path is used as given, so a relative name resolves against the process's
      // current directory.
      bin.CopyToUnmanagedFile( destinationFile_.Value );
    }
  }

  ///
  public static TorroVan.Messages.MCode GenerateCheckReport (TorroVan.Messages.MCode space_, TorroVan.Messages.MBool advanced_, TorroVan.LowLevel.Connection connection_) {
    // This uses the same path as the direct GET, but as a POST with advanced_ as the body, and the
    // reply is an MCode rather than report bytes.
    return connection_.SendPost<TorroVan.Messages.MCode>(
      "/database/code({database})/space/code({space})/checkreport",
      new string[] { "space" },
      new TorroVan.LowLevel.IMessage[] { space_ }, advanced_);
  }

  ///
  public static void Delete (TorroVan.Messages.MCode space_, TorroVan.LowLevel.Connection connection_) {
    // This sends a DELETE on the item URL that Load and Update also use, with no body.
    connection_.SendDelete<object>(
      "/database/code({database})/space/code({space})",
      new string[] { "space" },
      new TorroVan.LowLevel.IMessage[] { space_ });
  }

}

}
