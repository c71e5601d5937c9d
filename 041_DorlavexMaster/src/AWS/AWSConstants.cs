namespace Dorlavex.Master.AWS
{
    /// <summary>
    /// Constants to do with AWS.
    /// </summary>
    public static class AWSConstants
    {
        /// <summary>
        /// When encrypting design builds, the packaging process generates a signing key and passphrase that it prepends to the file as an encrypted KMS blob.
        /// The blob is passed to AWS KMS's decrypt command, which needs the key id associated with the generated data. This constant is that id.
        /// I thought about this, and imo stashing the master key id in the signing alias is okay: the master key itself can't be directly queried with AWS APIs,
        /// so the alias exists more to introduce a stable relationship between a viewable id that the server has access to without disclosing a key that only we
        /// can use to file packages.
        /// </summary>
        public const string KMS_ALIAS_DESIGNER_BUILD = "alias/DESIGNER-BUILD-ENVELOPE-ENCRYPTION";
    }
}
