using System.Reflection;

// サーバアプリケーションのバージョン（CheckConnectionでクライアントのバージョンと照合する）
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
