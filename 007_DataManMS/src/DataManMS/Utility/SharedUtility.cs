// DataManMS speaks the same VNP protocol as DataMan, its older client: the password coding is
// DataMan's.
global using Encrypt = DataMan.Utility.Encrypt;
