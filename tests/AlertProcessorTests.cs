/*
 * Builds detected alerts with one helper, runs them through CvEdgeAlertProcessor or
 * CvEdgeAlertDigestProcessor, and checks the resulting tokens by their numeric token ids.
 * Per-event tests read the returned token list directly. Digest tests capture what
 * GenerateDigestAlert writes to standard output and deserialize it back into DetectedAlertsData.
 * Expected links and names combine the recipient's share id 12 with values read from server.json.
 */
using AppMsg;
using CvEntitiesMsg;
using CVGuiMsg;
using GALLANIX.WebHandler.AlertClient.Model;
using GALLANIX.WebHandler.AlertProcessor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Xunit;

namespace AlertProcessor.Tests
{
    /// <summary>
    /// One class, so xunit runs these tests one at a time and no two capture standard output at
    /// once. They read stubs/server.json: console "http://localhost/webconsole/", share 12
    /// "R&amp;D Projects" with sync path "/sync/rnd".
    /// </summary>
    public class AlertProcessorTests
    {
        /// <summary>
        /// This shared recipient is placed in every alert the helper builds. Its shareName
        /// "R&amp;D" is what the per-event message shows, while the digest shows the server's share
        /// name instead.
        /// </summary>
        static GenericEntity recipient = new GenericEntity { userId = 7, shareId = 12, shareName = "R&D" };

        /// <summary>
        /// The helper sets every property except EdgeFileActivityParentName, EdgeShareBrowseUrl and
        /// EdgeVersionGUID. It builds a new dictionary and recipient list on each call, so a test
        /// can remove or add entries without touching other tests.
        /// </summary>
        static DetectedAlertsInfo Alert(string activityType, string isDirectoryShare)
        {
            DetectedAlertsInfo alert = new DetectedAlertsInfo();
            alert.properties = new Dictionary<CvAlertPropertyType, string>();
            alert.properties[CvAlertPropertyType.EdgeActivityType] = activityType;
            alert.properties[CvAlertPropertyType.EdgeFileActivityFileName] = "plan.docx";
            alert.properties[CvAlertPropertyType.EdgeFileActivityOldFileName] = "draft.docx";
            alert.properties[CvAlertPropertyType.EdgeEntityGUID] = "entity-guid";
            alert.properties[CvAlertPropertyType.EdgeParentGUID] = "parent-guid";
            alert.properties[CvAlertPropertyType.EdgeisDirectoryShare] = isDirectoryShare;
            alert.user = new AlertUser { userName = "alice" };
            alert.createdTime = new DateTime(2026, 12, 1, 9, 15, 0);
            alert.genericEntities = new List<GenericEntity> { recipient };
            return alert;
        }

        /// <summary>
        /// A new processor is used for each call, so nothing left over from an earlier alert can
        /// reach the result. The one test that reuses a processor builds that processor itself.
        /// </summary>
        static List<TokenValueStruct> Process(DetectedAlertsInfo alert)
        {
            CvEdgeAlertProcessor processor = new CvEdgeAlertProcessor();
            processor.SetShareEntityInfo(recipient);
            return processor.ProcessAlert(alert).tokVal;
        }

        /// <summary>
        /// Single throws if the token id is missing or appears twice. Only the first parameterized
        /// message is read, and its string arguments are kept in order.
        /// </summary>
        static List<string> Params(List<TokenValueStruct> tokens, int tokenId)
        {
            return tokens.Single(t => t.tokenId == tokenId).valuesParameterized[0].messageParams.Select(p => p.stringArg).ToList();
        }

        static CvEdgeAlertDigestProcessor Digest()
        {
            CvEdgeAlertDigestProcessor digest = new CvEdgeAlertDigestProcessor();
            digest.alertDetail = new AlertDetail { alert = new AlertDefinition { alert = new AlertReference { id = 5 } } };
            return digest;
        }

        /// <summary>
        /// Standard output is swapped for a StringWriter while the digest runs. The finally block
        /// restores it even if GenerateDigestAlert throws.
        /// </summary>
        static string GenerateCapturingOutput(CvEdgeAlertDigestProcessor digest)
        {
            TextWriter stdout = Console.Out;
            StringWriter captured = new StringWriter();
            Console.SetOut(captured);
            try
            {
                digest.GenerateDigestAlert();
            }
            finally
            {
                Console.SetOut(stdout);
            }
            return captured.ToString();
        }

        [Fact]
        public void FileCreatedInDirectoryShareGivesMessageConsoleLinkAndAdminTokens()
        {
            List<TokenValueStruct> tokens = Process(Alert("EdgeEntityCreatedFile", "true"));

            Assert.Equal(0x23000CA4, tokens.Single(t => t.tokenId == 1241515249).valuesParameterized[0].messageId);
            Assert.Equal(new[] { "plan.docx", "alice", "R&D" }, Params(tokens, 1241515249));
            Assert.Equal(0x23000D59, tokens.Single(t => t.tokenId == 1241515284).valuesParameterized[0].messageId);
            Assert.Equal(new[] { "plan.docx" }, Params(tokens, 1241515284));
            // The link uses the parent GUID because this is a file in a directory share; the
            // theory below covers the other cases.
            Assert.Equal(new[] { "File", "http://localhost/webconsole/browse/MyDrive.do?shareFolderId=12&path=parent-guid", "plan.docx" },
                Params(tokens, 1241515267));
            Assert.Equal("admin@example.com", tokens.Single(t => t.tokenId == 1241515253).tokenValueList.Single());
        }

        [Fact]
        public void DigestSendsOneEntryPerUserWithLinkedShareAndItsActivities()
        {
            DetectedAlertsInfo created = Alert("EdgeEntityCreatedFile", "true");
            // Share 0 is not in server.json, and the assertions below expect only one entry, the
            // one for user 7.
            created.genericEntities.Add(new GenericEntity { userId = 9, shareId = 0 });
            DetectedAlertsInfo renamed = Alert("EdgeEntityRenamed", "true");
            // With no user, this activity's performedBy comes back null, as the last assertion
            // checks.
            renamed.user = null;
            CvEdgeAlertDigestProcessor digest = Digest();
            digest.UpdateDigestData(created, created.genericEntities);
            digest.UpdateDigestData(renamed, renamed.genericEntities);

            // IncludeFields is needed again here, because the printed message carries its data in
            // fields.
            DetectedAlertsData sent = JsonSerializer.Deserialize<DetectedAlertsData>(GenerateCapturingOutput(digest),
                new JsonSerializerOptions { IncludeFields = true });

            DetectedAlertsDataDetails details = Assert.Single(sent.details);
            Assert.Equal("7", details.tokVal.Single(t => t.tokenId == (int)GuiMessagesID.EMAIL_TO).tokenValueList.Single());
            ShareDataForDigest share = details.tokVal.Single(t => t.tokenId == (int)GuiMessagesID.DISPLAYNAME).shareData;
            // Unlike the per-event link, this href uses the share's syncPath "/sync/rnd" rather
            // than a GUID, and & is written as &amp; in both the URL and the link text.
            Assert.Equal("<a href=\"http://localhost/webconsole/browse/MyDrive.do?shareFolderId=12&amp;path=/sync/rnd\" style=\"color: #3366ff;\">R&amp;D Projects</a>",
                share.shareEntity.syncWebFolderName);
            // The activities keep the order of the UpdateDigestData calls: the creation first,
            // then the rename.
            Assert.Equal(new[] { 0x23000D59, 0x23000D63 }, share.shareActivities.Select(a => a.message.messageId));
            Assert.Equal(new[] { "alice", null }, share.shareActivities.Select(a => a.performedBy));
        }

        [Fact]
        public void InvalidAlertsGiveNoTokens()
        {
            DetectedAlertsInfo missingType = Alert("EdgeEntityCreatedFile", "true");
            missingType.properties.Remove(CvAlertPropertyType.EdgeActivityType);

            // A null alert, an alert with no properties, an alert without an activity type and an
            // activity name that EdgeActivityType lacks all give an empty token list, not null.
            Assert.Empty(Process(null));
            Assert.Empty(Process(new DetectedAlertsInfo()));
            Assert.Empty(Process(missingType));
            Assert.Empty(Process(Alert("EdgeEntityVanished", "true")));
        }

        [Fact]
        public void ActivityTypeWithoutCaseGivesCommonTokensButNoMessage()
        {
            // Unlike the unknown name above, "99" yields tokens: it is echoed in token 1241515277,
            // token 1241515285 is present, and neither message token appears. EdgeActivityType has
            // 18 members, numbered 0 to 17.
            List<TokenValueStruct> tokens = Process(Alert("99", "true"));

            Assert.Equal("99", tokens.Single(t => t.tokenId == 1241515277).tokenValueList.Single());
            Assert.Contains(tokens, t => t.tokenId == 1241515285);
            Assert.DoesNotContain(tokens, t => t.tokenId == 1241515249 || t.tokenId == 1241515284);
        }

        /// <summary>
        /// A folder links to its own GUID even in a directory share, and a file in a share that is
        /// not a directory share also links to its own GUID.
        /// </summary>
        [Theory]
        [InlineData("EdgeEntityCreated", "true", "entity-guid", "Folder", "NO")]
        [InlineData("EdgeEntityCreatedFile", "false", "entity-guid", "File", "YES")]
        public void BrowseLinkAndEntityKindFollowFolderAndShareKind(string activityType, string isDirectoryShare, string browseGuid, string kind, string isFile)
        {
            List<TokenValueStruct> tokens = Process(Alert(activityType, isDirectoryShare));

            Assert.Equal(new[] { kind, "http://localhost/webconsole/browse/MyDrive.do?shareFolderId=12&path=" + browseGuid, "plan.docx" },
                Params(tokens, 1241515267));
            Assert.Equal(isFile, tokens.Single(t => t.tokenId == 1241515281).tokenValueList.Single());
        }

        [Fact]
        public void FileAlertAfterFolderDeleteOnSameProcessorKeepsNothingFromIt()
        {
            CvEdgeAlertProcessor processor = new CvEdgeAlertProcessor();
            processor.SetShareEntityInfo(recipient);
            // A folder delete runs first on the same processor. The file alert that follows has no
            // old name, so any rename token (1241515283) or link left over from the delete would
            // show up.
            processor.ProcessAlert(Alert("EdgeEntityDeleted", "true"));
            DetectedAlertsInfo created = Alert("EdgeEntityCreatedFile", "true");
            created.properties.Remove(CvAlertPropertyType.EdgeFileActivityOldFileName);
            List<TokenValueStruct> tokens = processor.ProcessAlert(created).tokVal;

            Assert.Equal(new[] { "File", "http://localhost/webconsole/browse/MyDrive.do?shareFolderId=12&path=parent-guid", "plan.docx" },
                Params(tokens, 1241515267));
            Assert.DoesNotContain(tokens, t => t.tokenId == 1241515283);
        }

        [Fact]
        public void DeletedFileHasNoBrowseLink()
        {
            // A deleted file gets a different message id and no browse-link token at all.
            List<TokenValueStruct> tokens = Process(Alert("EdgeEntityDeletedFile", "true"));

            Assert.Equal(0x23000CA6, tokens.Single(t => t.tokenId == 1241515249).valuesParameterized[0].messageId);
            Assert.DoesNotContain(tokens, t => t.tokenId == 1241515267);
        }

        [Fact]
        public void NullAlertToUpdateDigestDataStoresNothing()
        {
            CvEdgeAlertDigestProcessor digest = Digest();
            // A null alert with a valid recipient stores nothing, so the digest prints no message
            // at all.
            digest.UpdateDigestData(null, new List<GenericEntity> { recipient });

            Assert.Equal("", GenerateCapturingOutput(digest));
        }
    }
}
