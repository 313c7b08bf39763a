// Stand-in for the MailChat backend: net disk and file transfer (multipart uploads, download by fileKey).
using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json.Linq;

namespace MCServerStub
{
    public partial class StubServer
    {
        private readonly Dictionary<string, byte[]> mdicFiles = new Dictionary<string, byte[]>();

        private void RegisterNetDisk()
        {
            mdicRoutes["dfs/getAllFilesInfo.action"] = r =>
            {
                string path = NormalizePath(r["path"]);
                var files = Disk(r).Properties().Select(p => (JObject)p.Value)
                    .Where(f => Parent((string)f["path"]) == path && (r["onlydir"] != "true" || (bool)f["isDir"]));
                return Ok(new JObject { ["files"] = new JArray(files) });
            };
            mdicRoutes["dfs/getSingleFileInfo.action"] = r =>
            {
                JToken entry = Disk(r)[NormalizePath(r["path"])];
                return entry == null ? Fail("文件不存在") : Ok(entry);
            };
            mdicRoutes["dfs/createDirWithPath.action"] = r =>
            {
                JObject disk = Disk(r);
                for (string path = NormalizePath(r["path"]); path != "/" && disk[path] == null; path = Parent(path))
                {
                    disk[path] = Entry(path, true, 0, null);
                }
                return Ok(null);
            };
            mdicRoutes["dfs/renameFileOrDir.action"] = r =>
            {
                JObject disk = Disk(r);
                string path = NormalizePath(r["path"]);
                if (disk[path] == null)
                {
                    return Fail("文件不存在");
                }
                string newPath = (Parent(path) == "/" ? "" : Parent(path)) + "/" + r["name"];
                foreach (JProperty p in Under(disk, path))
                {
                    JObject entry = (JObject)p.Value;
                    p.Remove();
                    entry["path"] = newPath + ((string)entry["path"]).Substring(path.Length);
                    entry["name"] = ((string)entry["path"]).Substring(((string)entry["path"]).LastIndexOf('/') + 1);
                    disk[(string)entry["path"]] = entry;
                }
                return Ok(null);
            };
            mdicRoutes["dfs/removeDir.action"] = r =>
            {
                JObject disk = Disk(r);
                string path = NormalizePath(r["path"]);
                if (disk[path] == null)
                {
                    return Fail("文件不存在");
                }
                foreach (JProperty p in Under(disk, path))
                {
                    p.Remove();
                }
                return Ok(null);
            };
            mdicRoutes["dfs/getUploadInfo.action"] = r =>
            {
                string path = NormalizePath(r["path"]);
                JObject held = HeldFile(r["md5"]);
                if (held != null)
                {
                    Disk(r)[path] = Entry(path, false, (long)held["size"], r["md5"]);
                }
                return Ok(new JObject { ["path"] = path, ["md5"] = r["md5"], ["exist"] = held != null });
            };
            mdicRoutes["dfs/getUploadChunk.action"] = r => Ok(new JObject
            {
                ["chunks"] = new JArray(HeldFile(r["md5"]) == null ? new int[0] : Enumerable.Range(0, int.Parse(r["chunks"])).ToArray())
            });
            mdicRoutes["dfs/getAutoLoginUrl.action"] = r =>
            {
                string token = Guid.NewGuid().ToString("N");
                Data["tokens"][token] = r["email"];
                return Ok(new JObject { ["url"] = "http://x6.zalviza.cn/MCServer/dfs/autoLogin.action?token=" + token });
            };
            mdicRoutes["dfs/checkIsUser.action"] = r => Account(r["email"]) != null ? Ok(null) : Fail("不是桌面用户");

            foreach (string path in new[] { "index1_upload/index.action", "index1_image/save.action", "index1_upload/avatar.action" })
            {
                mdicRoutes[path] = Transfer;
            }
        }

        /// <summary>
        /// 上传（multipart 中的文件）或下载（表单中的 fileKey）
        /// </summary>
        private Answer Transfer(Request r)
        {
            if (r.File == null)
            {
                byte[] data;
                return r["fileKey"] != null && mdicFiles.TryGetValue(r["fileKey"], out data)
                    ? new Answer { Body = data, ContentType = "application/octet-stream" }
                    : new Answer { Code = 404, Body = System.Text.Encoding.UTF8.GetBytes("没有此文件"), ContentType = "text/plain; charset=utf-8" };
            }

            string fileKey = NewId("f");
            mdicFiles[fileKey] = r.File;
            JObject info = new JObject { ["fileKey"] = fileKey, ["name"] = r.FileName, ["size"] = r.File.Length, ["md5"] = Md5(r.File) };
            Data["files"][fileKey] = info;
            return Ok(info);
        }

        private JObject HeldFile(string strMd5)
        {
            return Data["files"].Children<JProperty>().Select(p => (JObject)p.Value).FirstOrDefault(f => (string)f["md5"] == strMd5);
        }

        private JObject Disk(Request r)
        {
            return Ensure<JObject>(Ensure<JObject>(Data, "disks"), r["email"]);
        }

        private JObject Entry(string strPath, bool isDir, long lonSize, string strMd5)
        {
            return new JObject
            {
                ["path"] = strPath, ["name"] = strPath.Substring(strPath.LastIndexOf('/') + 1), ["isDir"] = isDir,
                ["size"] = lonSize, ["md5"] = strMd5, ["time"] = Now()
            };
        }

        private static List<JProperty> Under(JObject disk, string strPath)
        {
            return disk.Properties().Where(p => p.Name == strPath || p.Name.StartsWith(strPath + "/")).ToList();
        }

        private static string NormalizePath(string strPath)
        {
            return "/" + (strPath ?? "").Trim('/');
        }

        private static string Parent(string strPath)
        {
            int at = strPath.LastIndexOf('/');
            return at <= 0 ? "/" : strPath.Substring(0, at);
        }
    }
}
