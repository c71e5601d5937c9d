/*
 * Leaf node of the virtual S3 tree holding a key segment and its byte size; GetFullName puts the
 * parent's full path in front of Name, which rebuilds the whole key.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Master.Helpers;

namespace Dorlavex.Master.AWS.S3
{
    public class S3File : IVirtualFile
    {
        public string Name { get; }
        public long Size { get; }
        private Maybe<IVirtualDirectory> Parent { get; }

        public S3File(Maybe<IVirtualDirectory> parent, string name, long size)
        {
            Name = name;
            Size = size;
            Parent = parent;
        }

        public string GetFullName()
        {
            return Parent.Map(p => p.GetFullName()).GetValueOrDefault("") + Name;
        }
    }
}
