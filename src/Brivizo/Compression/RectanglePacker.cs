using System;
using System.Collections.Generic;
using System.Linq;

namespace Brivizo.Compression
{
	/// <summary>
	/// Thrown when a rectangle cannot fit into the packing area.
	/// </summary>
	public class RectanglePackerException : Exception
	{
		public RectanglePackerException(Rectangle source, Rectangle dest) :
			base(string.Format("Rectangle with dimensions ({0}, {1}) cannot fit into destination rectangle with dimensions ({2}, {3}).", source.Width, source.Height, dest.Width, dest.Height))
		{
		}

	}

	public class RectanglePacker
	{
		Rectangle source;
		List<Rectangle> items;

		/// <summary>
		/// Tries growing width first and height first, then keeps the packer with the smaller area.
		/// On a tie it keeps the width-first result.
		/// </summary>
		public static RectanglePacker FitLowestPowerOf2(List<Rectangle> items)
		{
			RectanglePacker first = FitLowestPowerOf2(items, true);
			RectanglePacker second = FitLowestPowerOf2(items, false);
			return second.Size.Width * second.Size.Height >= first.Size.Width * first.Size.Height ? first : second;
		}

		private static RectanglePacker FitLowestPowerOf2(List<Rectangle> items, bool xFirst)
		{
			int x = 1;
			int y = 1;
			double sum = 0d;
			foreach(var item in items)
				sum += item.Width * item.Height;

			bool expandX = xFirst;
			// Starts at 2x2 and alternately doubles each side until the area reaches the sum of
			// the item areas. For example, a total of 100 reaches 16x8 = 128 when width grows
			// first.
			while(Math.Pow(2, x) * Math.Pow(2, y) < sum)
			{
				if(expandX)
					x++;
				else
					y++;
				expandX = !expandX;
			}

			RectanglePacker packer = null;
			// Keeps doubling the sides, alternating between them, until Pack succeeds. This never
			// ends if an item is wider than any width tried, because the packer then keeps
			// returning null or throwing.
			while(packer == null)
			{
				var p = new RectanglePacker((int)Math.Pow(2, x), (int)Math.Pow(2, y), items);
				try
				{
					List<Rectangle> packedItems = p.Pack();
					if(packedItems != null)
						packer = p;
				}
				catch(RectanglePackerException)
				{
				}
				// The sides also grow after a success, but the loop exits, so that growth is
				// unused.
				if(expandX)
					x++;
				else
					y++;
				expandX = !expandX;
			}
			return packer;
		}

		public RectanglePacker(int width, int height)
		{
			Initialize();
			this.source = new Rectangle(0, 0, width, height);
		}

		public RectanglePacker(int width, int height, List<Rectangle> items)
		{
			this.items = new List<Rectangle>(items);
			this.source = new Rectangle(0, 0, width, height);
		}

		public RectanglePacker(Rectangle rectangle, List<Rectangle> items)
		{
			this.items = new List<Rectangle>(items);
			this.source = rectangle;
		}

		private void Initialize()
		{
			items = new List<Rectangle>();
		}

		public void Add(Rectangle rect)
		{
			items.Add(rect);
		}

		/// <summary>
		/// Packs this instance.
		/// </summary>
		/// <returns>A list of Rectangles positioned to best fit the dimensions.</returns>
		public List<Rectangle> Pack()
		{
			// A shelf packer. Each row spans the full width and is as tall as its first item.
			// Items are laid left to right in order of decreasing height.
			List<Rectangle> rows = new List<Rectangle>();
			// Keep a references to the input items because we're gonna rearrange them but still return them in the same order they were passed in.
			Dictionary<int, Rectangle> enumeratedItems = new Dictionary<int, Rectangle>();
			for(int i = 0; i < items.Count; i++)
			{
				enumeratedItems[i] = items[i];
			}
			// Pack the tallest items first.
			var tallestFirstEnumeratedItems = enumeratedItems.OrderByDescending(kvp => kvp.Value.Height);
			// The overall bounds that we're trying to fit into
			Rectangle parentRect = new Rectangle(0, 0, this.Size.Width, this.Size.Height);
			foreach(KeyValuePair<int, Rectangle> kvp in tallestFirstEnumeratedItems)
			{
				// If this is the first item to pack, add it to the top left row.
				if(rows.Count == 0)
				{
					Rectangle testRect = new Rectangle(0, 0, this.source.Width, kvp.Value.Height);
					if(!parentRect.Contains(testRect))
						return null;

					rows.Add(testRect);
				}

				bool fitInRow = false;
				// Try to fit it into an existing row.
				for(int rowIndex = 0; rowIndex < rows.Count; rowIndex++)
				{
					// If the item fits in this row, we're done.
					if(FitInRow(kvp, rows, rowIndex))
					{
						fitInRow = true;
						break;
					}
				}
				// If it couldn't fit in any of the existing rows, create a new row for it.
				if(!fitInRow)
				{
					// A new row starts at the bottom of the last row.
					Rectangle templateRect = new Rectangle(0, rows[rows.Count - 1].Bottom, this.source.Width, kvp.Value.Height);
					if(!parentRect.Contains(templateRect))
						return null;
					rows.Add(templateRect);

					// If the item does not fit in this row, we threw.
					if(!FitInRow(kvp, rows, rows.Count - 1))
						throw new RectanglePackerException(kvp.Value, this.source);
				}
			}
			// Returns the same items list, now holding placed rectangles in the input order. Null
			// means the items did not fit in the height.
			return this.items;
		}

		/// <summary>
		/// Fits the item in the specified row by modifying the row and item.
		/// </summary>
		/// <param name="kvp">The key value pair with the key being the input item index and the value being the input item rect.</param>
		/// <param name="rows">The rows.</param>
		/// <param name="index">The index.</param>
		/// <returns><see langword="true"/> if the item fits, otherwise <see langword="false"/>.</returns>
		private bool FitInRow(KeyValuePair<int, Rectangle> kvp, List<Rectangle> rows, int index)
		{
			Rectangle row = rows[index];
			Rectangle newRect;
			if(TryFit(kvp.Value, row, out newRect))
			{
				items[kvp.Key] = newRect;
				// Reduce the size of this row's source rect by the size of this item.
				row = new Rectangle(newRect.Right, row.Top, this.source.Width - newRect.Right, row.Height);
				// Update the row cache limit increasing the row's left and reducing its width.  This ensures that future items cannot collide with this one.
				rows[index] = row;

				return true;
			}
			return false;
		}

		/// <summary>
		/// Gets the items.
		/// </summary>
		/// <value>The items.</value>
		public List<Rectangle> Items
		{
			get { return this.items; }
		}

		/// <summary>
		/// Gets the size.
		/// </summary>
		/// <value>The size.</value>
		public Size Size
		{
			get { return new Size(this.source.Width, this.source.Height); }
		}

		/// <summary>
		/// Determines whether the specified Rectangle is fits into the appropriate row.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <param name="row">The row's source rectangle.</param>
		/// <param name="placed">The placed item.</param>
		/// <returns><see langword="true"/> if the item fits into the row, otherwise <see langword="false"/></returns>
		private static bool TryFit(Rectangle item, Rectangle row, out Rectangle placed)
		{
			// Place the item at the row's top left corner and check that the row contains it.
			Rectangle rect = new Rectangle(row.Left, row.Top, item.Width, item.Height);
			placed = rect;
			return row.Contains(rect);
		}
	}
}
