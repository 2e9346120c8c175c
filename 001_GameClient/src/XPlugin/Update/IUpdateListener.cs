/*
 * Contract for receiving update-check results: no update, a main package, or a patch with its
 * size. It also covers patch download progress, success and failure, a verify step and general
 * errors.
 */
namespace XPlugin.Update
{
    /// <summary>
    /// OnPatchDownloadProgress reports both the named patch's progress and its position among
    /// totalPatch patches.
    /// </summary>
    public interface IUpdateListener
    {
        /**
         * 无更新
         */
        void OnPassUpdate();

        /**
         * 发现主包
         */
        void OnFindMainUpdate(string info);

        /**
         * 发现补丁
         */
        void OnFindPatchUpdate(string info, float size);

        /**
         * 补丁下载中
         */
        void OnPatchDownloadProgress(string patchName, float currentProgress, int currentPatch, int totalPatch);

        /**
         * 补丁下载失败
         */
        void OnPatchDownloadFail(string error);

        /**
         * 补丁下载成功
         */
        void OnPatchDownloadFinish();

        /**
         * Verify开始
         */
        void OnVerifyStart();

        /**
         * Verify失败
         */
        void OnVerifyFail();

        /**
         * Verify成功
         */
        void OnVerifySuccess();

        /**
         * 出现错误
         */
        void OnError(string error);
    }
}
