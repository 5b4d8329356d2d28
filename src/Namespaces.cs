// usingで参照されているだけの名前空間(ローカライズ・オプションの型はBRIMELINにある)
namespace BRIMELIN.Localize
{
}

namespace BRIMELIN.Framework.Option
{
}
