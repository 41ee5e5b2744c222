// Namespaces that 026's files import and use nothing from, held by parts that build on this one
// (006 Focus.CoreMasters.BL, 008 Focus.CoreTransaction.BL, 011 Focus.CreditManagement.BL and its
// Tasks): declared here, empty, so that those using lines stand as written without a reference
// that would run both ways.
namespace Focus.CoreMasters.BL { }
namespace Focus.CoreTransaction.BL { }
namespace Focus.CreditManagement.BL { }
namespace Focus.CreditManagement.Tasks { }
